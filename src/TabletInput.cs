/*
 * Turns on-screen touches into one-shot game commands held in a static dictionary that allows one
 * pending entry per TouchType. Each Update, unless paused, processes controller-mode touches,
 * adding Jump, Switch and Aim entries and turning finished long aims into Boost. The static
 * accessors Jump, Shoot, Switch and Boost report their entry once and remove it, while Aim only
 * reads the live aim. Start converts the inch-based layout to pixels with Screen.dpi. It must run
 * before any accessor, because it creates the dictionary. OnGUI draws the buttons and joystick
 * from the same rectangles used for hit testing.
 */
using UnityEngine;
using System.Collections.Generic;

public class TabletInput : MonoBehaviour
{
    #region Data

    public float SameTime = 0.3f;
    public float TapTime = 0.3f;
    /// <summary>
    /// PlayerPrefs key under which OnDestroy stores the shoot option as an int.
    /// </summary>
    public static string AimOption = "aimOption";
    /// <summary>
    /// PlayerPrefs key under which OnDestroy stores the control mode as an int.
    /// </summary>
    public static string ControlScheme = "controlScheme";
    public static int MovementBuffer = 20;
    public static float PlayerRadiusInches = 0.5f;
    /// <summary>
    /// Pixel radius set in Start. A drag must go farther than this to charge the aim, show the
    /// joystick pad, or become a Boost on release.
    /// </summary>
    public static float OnPlayerRadius = 0;
    /// <summary>
    /// Seconds of holding an aim that give a charge proportion of 1.
    /// </summary>
    public static float TimeUntilFullCharge = 1.2f;
    public static float QuickSwipeTime = 0.45f;

    public Texture2D JumpButton;
    private Rect JumpButtonBounds;
    public float JumpButtonInches = 0.75f;
    /// <summary>
    /// Given in inches: x from the left edge and y up from the bottom. Start converts it to GUI
    /// pixels in place.
    /// </summary>
    public Vector2 JumpButtonLocation = new Vector2(1.5f, 1f);

    public Texture2D SwitchButton;
    private Rect SwitchButtonBounds;
    public float SwitchButtonInches = 0.5f;
    public Vector2 SwitchButtonLocation = new Vector2(.75f, 2f);

    public Texture2D JoystickBase;
    public Texture2D JoystickPad;
    /// <summary>
    /// Given in inches here. Start multiplies both joystick sizes by dpi, so from then on they hold
    /// pixels.
    /// </summary>
    public float JoystickBaseSize = 0.3f;
    public float JoystickPadSize = 0.75f;

    private static string mDisplayCommand = string.Empty;
    private static ControlOption mOption =  ControlOption.ControllerMode;
    private static ShootControlOption mShootOption = ShootControlOption.Invert;

    /// <summary>
    /// Static, so every instance and every static accessor shares the same pending commands. Keys
    /// are unique, so a second command of a type waits until the first is consumed.
    /// </summary>
    private static Dictionary<TouchType, CustomTouch> mInProgress;

    #endregion

    #region Framework Functions

    void Start()
    {
        // These assignments replace the static options on every Start, whatever SwitchControls or
        // SwitchShoot set earlier.
        mShootOption = ShootControlOption.Normal;
        mOption = ControlOption.ControllerMode;

        // A new dictionary drops any commands still pending from an earlier scene.
        mInProgress = new Dictionary<TouchType, CustomTouch>();

        float dpi = Screen.dpi;
        if (dpi <= 0)
        {
            // Screen.dpi is 0 when the platform cannot report it, so 200 is assumed.
            dpi = 200;
        }

        // This must come before JoystickBaseSize is multiplied by dpi. At 200 dpi it gives 0.3 *
        // 200 / 1.5 = 40 px.
        OnPlayerRadius = JoystickBaseSize * dpi / 1.5f;


        JoystickBaseSize *= dpi;
        JoystickPadSize *= dpi;

        float height = Screen.height / dpi;
        // Screens at least 5 inches tall move both buttons up by one more inch.
        if (height >= 5)
        {
            JumpButtonLocation.y += 1;
            SwitchButtonLocation.y += 1;
        }


        JumpButtonLocation *= dpi;
        SwitchButtonLocation *= dpi;
        // With the defaults at 200 dpi and a screen 1080 px tall, the jump location becomes (300,
        // 200) px and then y = 880. The GUI rectangle's top edge therefore sits 200 px above the
        // bottom.
        JumpButtonLocation.y = Screen.height - JumpButtonLocation.y; //create Y from bot
        SwitchButtonLocation.y = Screen.height - SwitchButtonLocation.y;

        Vector2 goal;
        goal.x = JumpButtonInches * dpi;
        goal.y = JumpButtonInches * dpi;
        // Square bounds sized from inches. At 200 dpi the jump button is 150 px and the switch
        // button is 100 px.
        JumpButtonBounds = new Rect(JumpButtonLocation.x, JumpButtonLocation.y, goal.x, goal.y);

        goal.x = SwitchButtonInches * dpi;
        goal.y = SwitchButtonInches * dpi;
        SwitchButtonBounds = new Rect(SwitchButtonLocation.x, SwitchButtonLocation.y, goal.x, goal.y);

    }

    void OnDestroy()
    {
        // The enums are stored as ints under the AimOption and ControlScheme keys.
        PlayerPrefs.SetInt(AimOption, (int)mShootOption);
        PlayerPrefs.SetInt(ControlScheme, (int)mOption);
    }

    // Update is called once per frame
    void Update()
    {
        // No touches are read while paused, but entries recorded before the pause stay pending
        // until an accessor consumes them.
        if (PauseMenu.Paused)
            return;

        switch (mOption)
        {
            case ControlOption.TabletMode:
                break;

            case ControlOption.ControllerMode:
                ControllerModeControls();
                break;
        }
    }

    #endregion

    #region Screen Control Functions

    private void TabletModeControls()
    {
        // The loop body changes mInProgress, so it walks a copy.
        foreach (KeyValuePair<TouchType, CustomTouch> pair in new List<KeyValuePair<TouchType, CustomTouch>>(mInProgress))
        {
            if (pair.Key == TouchType.Aim)
            {
                CustomTouch y = pair.Value;
                bool aimFingerGone = true;
                foreach (Touch t in Input.touches)
                {
                    if (t.fingerId == pair.Value.ID)
                    {
                        aimFingerGone = false;
                        y.DistanceTraveled = (pair.Value.OriginalPosition - t.position).magnitude;
                        y.LifeTime += Time.deltaTime;
                        y.Position = t.position;
                        mInProgress[pair.Key] = y;
                    }
                }

                if (aimFingerGone == true)
                {
                    if (pair.Value.LifeTime <= TapTime && pair.Value.DistanceTraveled <= MovementBuffer)
                    {
                        if (SpaceObject.PlayerScript.OnPlanetSurface())
                        {
                            mDisplayCommand = "Switch";
                            CustomTouch a = pair.Value;
                            mInProgress.Add(TouchType.Switch, a);
                            a.Holding = false;
                        }
                    }
                    else if ((pair.Value.Position - new Vector2(Screen.width / 2, Screen.height / 2)).magnitude > OnPlayerRadius)
                    {
                        mDisplayCommand = "Shoot";
                        CustomTouch a = pair.Value;
                        mInProgress.Add(TouchType.Shoot, a);
                        a.Holding = false;
                    }

                    mInProgress.Remove(pair.Key);
                }
            }
        }

        //Decide what the line means
        foreach (Touch t in Input.touches)
        {
            if (t.phase == TouchPhase.Began)
            {
                CustomTouch y = new CustomTouch();
                y.Type = TouchType.Select;
                if ((t.position - new Vector2(Screen.width / 2, Screen.height / 2)).magnitude <= OnPlayerRadius)
                {
                    y.Type = TouchType.Aim;
                    mDisplayCommand = "Aim";
                }
                else if (SpaceObject.PlayerScript.OnPlanet())
                {
                    y.Type = TouchType.Jump;
                    mDisplayCommand = "Jump";
                }
                y.LifeTime = 0;
                y.DistanceTraveled = 0;
                y.Position = t.position;
                y.OriginalPosition = t.position;
                y.ID = t.fingerId;
                y.Holding = true;
                mInProgress[y.Type] = y;
            }
        }
    }

    private void ControllerModeControls()
    {
        foreach (Touch t in Input.touches)
        {
            Vector2 position = t.position;
            // Touch positions count y from the bottom, while the button rectangles are in GUI
            // space with y from the top. The y value is flipped only for hit testing, and the
            // stored positions keep touch space.
            position.y = Screen.height - position.y;

            CustomTouch y = new CustomTouch();

            if (JumpButtonBounds.Contains(position))
            {
                // Jump is recorded in any touch phase over the button, but only on the surface and
                // only when none is pending. Holding the button therefore queues a new jump each
                // frame after Jump() consumes the previous one.
                if (SpaceObject.PlayerScript.OnPlanetSurface() && !mInProgress.ContainsKey(TouchType.Jump))
                {
                    y.Type = TouchType.Jump;
                    mDisplayCommand += " Jump";
                    y.LifeTime = 0;
                    y.DistanceTraveled = 0;
                    y.Position = t.position;
                    y.OriginalPosition = t.position;
                    y.ID = t.fingerId;
                    y.Holding = true;
                    mInProgress.Add(y.Type, y);
                }
            }
            else if (SwitchButtonBounds.Contains(position))
            {
                // Switch is recorded only on the Ended phase, so it fires when the finger lifts
                // over the button.
                if (t.phase == TouchPhase.Ended && SpaceObject.PlayerScript.OnPlanetSurface() && !mInProgress.ContainsKey(TouchType.Switch))
                {
                    y.Type = TouchType.Switch;
                    mDisplayCommand += " Switch";
                    y.LifeTime = 0;
                    y.DistanceTraveled = 0;
                    y.Position = t.position;
                    y.OriginalPosition = t.position;
                    y.ID = t.fingerId;
                    y.Holding = true;
                    mInProgress.Add(y.Type, y);
                }
            }
            else
            {
                // An aim starts only from a touch that begins outside both buttons and while no
                // aim is already active.
                if (t.phase == TouchPhase.Began && !mInProgress.ContainsKey(TouchType.Aim))
                {
                    CustomTouch x = y;
                    x.Type = TouchType.Aim;
                    mDisplayCommand += " Aim";
                    x.LifeTime = 0;
                    x.DistanceTraveled = 0;
                    x.Position = t.position;
                    x.OriginalPosition = t.position;
                    x.ID = t.fingerId;
                    x.Holding = true;
                    mInProgress.Add(x.Type, x);
                }
                else if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
                {
                    // Distance is measured from where the aim began, not as path length, and
                    // LifeTime accumulates the frames spent held.
                    if (mInProgress.ContainsKey(TouchType.Aim))
                    {
                        CustomTouch x = mInProgress[TouchType.Aim];
                        x.DistanceTraveled = (mInProgress[TouchType.Aim].OriginalPosition - t.position).magnitude;
                        x.LifeTime += Time.deltaTime;
                        x.Position = t.position;
                        mInProgress[TouchType.Aim] = x;
                    }
                }
                else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    if (mInProgress.ContainsKey(TouchType.Aim))
                    {
                        // On release, a drag longer than OnPlayerRadius becomes a Boost that keeps
                        // the start and end positions. At 200 dpi, a 60 px drag boosts and a 30 px
                        // drag just ends the aim.
                        if (mInProgress[TouchType.Aim].DistanceTraveled > OnPlayerRadius)
                        {
                            CustomTouch x = mInProgress[TouchType.Aim];
                            mDisplayCommand = "Boost";
                            x.Type = TouchType.Boost;
                            x.Holding = false;
                            mInProgress.Add(x.Type, x);
                        }

                        mInProgress.Remove(TouchType.Aim);
                    }
                }
            }
        }
    }

    private void KeyboardControls()
    {
        Vector2 mouseLocation = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        CustomTouch y = new CustomTouch();

        if (Input.GetKey(KeyCode.Space) && SpaceObject.PlayerScript.OnPlanetSurface() && !mInProgress.ContainsKey(TouchType.Jump))
        {
            y.Type = TouchType.Jump;
            mDisplayCommand += " Jump";
            y.LifeTime = 0;
            y.DistanceTraveled = 0;
            y.Position = Vector2.zero;
            y.OriginalPosition = new Vector2(Screen.width / 2, Screen.height / 2);
            y.ID = -1;
            y.Holding = true;
            mInProgress.Add(y.Type, y);
        }

        if (Input.GetKeyUp(KeyCode.S) && SpaceObject.PlayerScript.OnPlanetSurface() && !mInProgress.ContainsKey(TouchType.Switch))
        {
            y.Type = TouchType.Switch;
            mDisplayCommand += " Switch";
            y.LifeTime = 0;
            y.DistanceTraveled = 0;
            y.Position = Vector2.zero;
            y.OriginalPosition = new Vector2(Screen.width / 2, Screen.height / 2);
            y.ID = -1;
            y.Holding = true;
            mInProgress.Add(y.Type, y);
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            y.Type = TouchType.Aim;
            mDisplayCommand += " Aim";
            y.LifeTime = 0;
            y.DistanceTraveled = 0;
            y.Position = mouseLocation;
            y.OriginalPosition = new Vector2(Screen.width / 2, Screen.height / 2);
            y.ID = -1;
            y.Holding = true;
            mInProgress.Add(y.Type, y);
        }
        else if (Input.GetKey(KeyCode.W) && mInProgress.ContainsKey(TouchType.Aim))
        {
            CustomTouch x = mInProgress[TouchType.Aim];
            x.DistanceTraveled = (mInProgress[TouchType.Aim].OriginalPosition - mouseLocation).magnitude;
            x.LifeTime += Time.deltaTime;
            x.Position = mouseLocation;
            mInProgress[TouchType.Aim] = x;
        }
        else if (Input.GetKeyUp(KeyCode.W) && mInProgress.ContainsKey(TouchType.Aim))
        {
            y = mInProgress[TouchType.Aim];
            mDisplayCommand = "Boost";
            y.Type = TouchType.Boost;
            y.Holding = false;
            mInProgress.Add(y.Type, y);

            mInProgress.Remove(TouchType.Aim);
        }
    }

    #endregion

    #region Control Access Functions

    public static bool Jump()
    {
        // Returns true once per recorded jump, removing it, so callers must not poll it twice for
        // one action.
        if (!mInProgress.ContainsKey(TouchType.Jump))
            return false;

        mInProgress.Remove(TouchType.Jump);
        return true;
    }

    public static AimObj Aim()
    {
        AimObj obj;
        obj.dir = new Vector2(0,0);
        obj.proportionCharged = 0;
        obj.shouldCharge = true;
        // With no aim active, the result has a zero direction and zero charge, and shouldCharge is
        // true.
        if (!mInProgress.ContainsKey(TouchType.Aim))
            return obj;
        
        Vector2 start = Vector2.zero;

        switch(mOption)
        {
            case ControlOption.ControllerMode:
                //normal direction is player pos  - touch pos so invert
                obj.proportionCharged = mInProgress[TouchType.Aim].LifeTime / TimeUntilFullCharge;
                start = mInProgress[TouchType.Aim].OriginalPosition;
                if (mInProgress[TouchType.Aim].DistanceTraveled < OnPlayerRadius)
                {
                    obj.proportionCharged = 0;
                }
                break;
        }

        // Normal points from the aim origin to the finger, and Invert is the opposite. From
        // (100,100) to (160,100), Normal gives (60,0) and Invert gives (-60,0).
        switch (mShootOption)
        {
            case ShootControlOption.Normal:
                obj.dir = mInProgress[TouchType.Aim].Position - start;
                break;
            case ShootControlOption.Invert:
                obj.dir = start - mInProgress[TouchType.Aim].Position;
                break;
        }

        return obj;
    }

    public static bool Shoot()
    {
        if (!mInProgress.ContainsKey(TouchType.Shoot))
            return false;

        mInProgress.Remove(TouchType.Shoot);
        return true;
    }

    public static Vector2 Boost()
    {
        Vector2 dir = Vector2.zero;
        // Returns Vector2.zero when no boost is pending. Callers can treat that as no boost.
        if (!mInProgress.ContainsKey(TouchType.Boost))
            return dir;

        Vector2 start = mInProgress[TouchType.Boost].OriginalPosition;
        dir = start - mInProgress[TouchType.Boost].Position;
        // The direction points from the release point back to the origin and has unit length.
        // Origin (100,100) and release (160,100) give (-1,0).
        dir.Normalize();
        mDisplayCommand = "Boost Dir: " + dir.x + ", " + dir.y;

        mInProgress.Remove(TouchType.Boost);
        return dir;
    }

    public static bool Switch()
    {
        // Like Jump, this is consumed on read.
        if (!mInProgress.ContainsKey(TouchType.Switch))
            return false;

        mInProgress.Remove(TouchType.Switch);
        return true;
    }

    public static void SwitchControls(ControlOption option)
    {
        // This only takes effect until the next Start, which resets the mode.
        mOption = option;
    }

    public static void SwitchControls()
    {
        // Toggles between the two modes, leaving any other value unchanged.
        switch (mOption)
        {
            case ControlOption.TabletMode:
                mOption = ControlOption.ControllerMode;
                break;
            case ControlOption.ControllerMode:
                mOption = ControlOption.TabletMode;
                break;
        }
    }

    public static void SwitchShoot()
    {
        // Toggles between Normal and Invert.
        switch (mShootOption)
        {
            case ShootControlOption.Invert:
                mShootOption = ShootControlOption.Normal;
                break;
            case ShootControlOption.Normal:
                mShootOption = ShootControlOption.Invert;
                break;
        }
    }

    #endregion

    #region Rendering Functions

    void OnGUI()
    {
        GUIStyle style = new GUIStyle();
        style.normal.textColor = Color.white;
        style.fontSize = 40;

        // The on-screen controller is drawn only in controller mode.
        if (mOption == ControlOption.ControllerMode)
        {
            HandleOnScreenController();
        }
    }

    /// <summary>
    /// a little confusing since my y axis grows up (which makes sense on a grid)
    /// but the android one starts from the top left
    /// </summary>
    private void HandleOnScreenController()
    {
        Vector2 size = Vector2.one;
        Vector2 center = Vector2.zero;

        if (mInProgress.ContainsKey(TouchType.Aim))
        {
            size.x = JoystickBaseSize;
            size.y = JoystickBaseSize;
            // The aim origin is in touch space with y up. Subtracting half the size and flipping
            // around the screen height gives the top-left of a rectangle centred on the touch.
            // With height 1080, origin (500,300) and size 60, the rectangle is at (470,750),
            // centred at y 780 = 1080 - 300.
            center = mInProgress[TouchType.Aim].OriginalPosition;
            center.y += (size.y / 2.0f);
            center.x -= (size.x / 2.0f);
            center.y = ((Screen.height / 2) - (center.y)) + (Screen.height / 2);
            GUI.DrawTexture(new Rect(center.x, center.y, size.x, size.y), JoystickBase);

            // The pad appears only once the drag is long enough to count, and it follows the
            // current finger position.
            if (mInProgress[TouchType.Aim].DistanceTraveled > OnPlayerRadius)
            {
                size.x = JoystickPadSize;
                size.y = JoystickPadSize;
                center = mInProgress[TouchType.Aim].Position;
                center.y += (size.y / 2.0f);
                center.x -= (size.x / 2.0f);
                center.y = ((Screen.height / 2) - (center.y)) + (Screen.height / 2);
                GUI.DrawTexture(new Rect(center.x, center.y, size.x, size.y), JoystickPad);
            }
        }

        // The rectangles drawn here are the ones ControllerModeControls tests, so what the player
        // sees matches where touches register.
        GUI.DrawTexture(SwitchButtonBounds, SwitchButton);
        GUI.DrawTexture(JumpButtonBounds, JumpButton);
    }

    #endregion
}
