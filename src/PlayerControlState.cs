/*
 * Drives the player's unit from keyboard and Xbox controller input on each physics step.
 * updateState first hands off to the derp state when an enemy is within DerpState.Range. It then
 * reads input, parents the unit to the planet it stands on or detaches it while carrying over the
 * parent's path velocity, and orients it. A T or XboxY release switches to AI control. Input
 * handling turns A/D and left-stick directions into clockwise/counterClockwise flags, chosen by
 * the unit's side of the planet, and these flags drive a forward impulse, facing and drag.
 */
using UnityEngine;
/// <summary>
/// This is the state that commands manual player control.
/// </summary>

public class PlayerControlState : StateMachineState
{
    /// <summary>
    /// Size of each forward impulse. Move adds no force once speed reaches 20 times this (30 at
    /// 1.5), and when idle, drag rises while speed is above it.
    /// </summary>
    public float Speed=1.5f;
    /// <summary>
    /// Upward impulse along the unit's local y axis for each jump.
    /// </summary>
    public float JumpSpeed = 65;
    /// <summary>
    /// Record which rotation flag A, D and the stick each set, so that releasing that input clears
    /// the matching flag.
    /// </summary>
    private MoveDirection aDirection = MoveDirection.NONE;
    private MoveDirection dDirection = MoveDirection.NONE;
    private MoveDirection stickDirection = MoveDirection.NONE;
    /// <summary>
    /// Direction the stick is latched in; while it is not NONE, no new stick direction is read
    /// until the stick leaves the latched direction.
    /// </summary>
    private StickDirection stickLock = StickDirection.NONE;

    protected OnPlanetIndicator mIndicator;

    protected GameObject mUnit;
    /// <summary>
    /// Set while moving counter-clockwise; standUp uses it to flip the unit 180 degrees and
    /// updateState uses it to turn the GUI indicator.
    /// </summary>
    protected bool mTurned;
    /// <summary>
    /// Whether the unit is currently parented to a planet, so that attaching and detaching each
    /// happen once per change.
    /// </summary>
    protected bool inAtmo;
    /// <summary>
    /// Extra yaw that standUp applies after aligning the unit to the planet; getCurrentRot reads it
    /// back.
    /// </summary>
    protected float yRot;
    /// <summary>
    /// Blocks repeated jump impulses while the jump button is held.
    /// </summary>
    protected bool isJumping;
    private bool clockwise;
    private bool counterClockwise;
    /// <summary>
    /// Base drag. When no direction is held, the unit is not jumping and speed exceeds Speed, drag
    /// becomes drag * DecelerationFactor, e.g. 0.5 * 6 = 3.
    /// </summary>
    private float drag = 0.5f;

    public float DecelerationFactor = 6;

    public PlayerControlState()
    {

    }
    public float getCurrentRot()
    {
        return yRot;
    }


    public override void init(int stateID)
    {
        mStateID = stateID;
        mType = StateType.PLAYER_CONTROL;
    }

    /// <summary>
    /// A null unit caches nothing; updateState then fills mUnit and mIndicator on its first call.
    /// The string GetComponent with "as" yields null when the component is missing.
    /// </summary>
    public override void onEntrance(GameObject unit = null)
    {
        if (!unit) return;
        mUnit = unit;
        mIndicator = mUnit.GetComponent("OnPlanetIndicator") as OnPlanetIndicator;
    }

    public override void onExit()
    {
    }

    /// <summary>
    /// Does nothing and returns null until both a unit and an OnPlanetIndicator are available.
    /// </summary>
    public override StateMachineTransition updateState(GameObject unit)
    {
        if (!mUnit)
        {
            mUnit = unit;
            if (!mUnit) return null;
        }

        if (!mIndicator)
        {
            mIndicator=unit.GetComponent("OnPlanetIndicator") as OnPlanetIndicator;
            if (!mIndicator) return null;
        }


        if (mTurned)
        {
            // Needs a StateMachine with GUIState set on the same object; while turned, the
            // indicator is given a 180 degree yaw.
            StateMachine stateMachine = mUnit.GetComponent("StateMachine") as StateMachine;
            stateMachine.GUIState.transform.localEulerAngles = new Vector3(0, 180, 0);
        }

        foreach (GameObject enemy in SpaceObject.Enemies)
        {
            Vector3 distance = unit.transform.position - enemy.transform.position;
            if (Mathf.Abs(distance.magnitude)< DerpState.Range)
            {

                // ReturnTo is set before leaving so the derp state can come back to player
                // control. The loop stops at the first enemy in range, and if no DERP transition
                // is registered, control continues below.
                DerpState.ReturnTo = StateType.PLAYER_CONTROL;
                foreach (var transition in mTransitions)
                {
                    if (transition.Key == TransitionType.DERP_TRANSITION)
                    {
                        return transition.Value;
                    }
                }
                break;
            }

        }

        // Input is read before parenting and orientation are updated, so movement uses the surface
        // state from this step's indicator.
        handleControllerInput();
        if (mIndicator.OnPlanet())
        {
            // The unit is parented once on landing so it moves with the planet; standUp then
            // realigns it on every grounded step.
            if (mIndicator.getPlanet() != null && !inAtmo)
            {
                mUnit.transform.parent = mIndicator.getPlanet().transform;
                inAtmo = true;
            }

            standUp();

        }
        else
        {
            // On leaving, the parent's PathFollower velocity is applied as an impulse before
            // detaching, so the unit keeps the planet's motion instead of stopping in place.
            if (mIndicator.getPlanet() != null && inAtmo)
            {
                if (mUnit.transform.parent)
                {
                    PathFollower path = mUnit.transform.parent.gameObject.GetComponent("PathFollower") as PathFollower;
                    if (path && mUnit.rigidbody)
                    {
                        Vector3 velocity = path.GetVel();

                        mUnit.rigidbody.AddForce(velocity, ForceMode.Impulse);
                    }
                    mUnit.transform.parent = null;
                }

                inAtmo = false;

            }
            faceMovement();
        }


        // Key and button release only register on the step that processes the release.
        if (Input.GetKeyUp(KeyCode.T) || Input.GetButtonUp("XboxY"))
        {
            foreach (var transition in mTransitions)
            {
                if (transition.Key == TransitionType.AI_CONTROL_TRANSITION)
                {

                    return transition.Value;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Escape/XboxBack returns to the main menu and R reloads the level; all movement and jumping
    /// below run only while the indicator reports the planet surface.
    /// </summary>
    private void handleControllerInput()
    {
        Vector3 vel = new Vector3(0, 0, 0);
 
        if (Input.GetKey(KeyCode.Escape) || Input.GetButton("XboxBack"))
        {
            // Decrements the saved level without going below zero, e.g. 2 becomes 1 and 0 stays 0.
            int lastLevel = PlayerPrefs.GetInt(MenuGUI.LastLevel, 0);

            lastLevel -= 1;

            if (lastLevel < 0) lastLevel = 0;

            PlayerPrefs.SetInt (MenuGUI.LastLevel, lastLevel);

            Application.LoadLevel ("MainMenu");
        }

        if (Input.GetKey(KeyCode.R))
        {
            Application.LoadLevel (Application.loadedLevelName);
        }
        if (mIndicator.OnPlanetSurface())
        {
            // D chooses CW when the unit is at or above the planet centre in y, otherwise CCW. A
            // mirrors this with <=, so both keys keep one screen direction around the planet. At
            // exactly the centre height, D and A both give CW.
            if (Input.GetKeyDown(KeyCode.D))
            {
                if (mUnit.transform.position.y >= mIndicator.getPlanet().transform.position.y)
                {
                    clockwise = true;
                    dDirection = MoveDirection.CW;
                }
                else
                {
                    counterClockwise = true;
                    dDirection = MoveDirection.CCW;
                }
                // Only D latches stickLock; A leaves it unchanged.
                stickLock = StickDirection.RIGHT;
            }
            if (Input.GetKeyDown(KeyCode.A))
            {
                if (mUnit.transform.position.y <= mIndicator.getPlanet().transform.position.y)
                {
                    clockwise = true;
                    aDirection = MoveDirection.CW;
                }
                else
                {
                    counterClockwise = true;
                    aDirection = MoveDirection.CCW;
                }
            }

            // A release clears only the flag that this key set, then forgets the key's direction.
            if (Input.GetKeyUp(KeyCode.D))
            {
                switch (dDirection)
                {
                    case MoveDirection.CW:
                        clockwise = false;
                        break;
                    case MoveDirection.CCW:
                        counterClockwise = false;
                        break;
                }
                dDirection = MoveDirection.NONE;

            }
            if (Input.GetKeyUp(KeyCode.A))
            {
                switch (aDirection)
                {
                    case MoveDirection.CW:
                        clockwise = false;
                        break;
                    case MoveDirection.CCW:
                        counterClockwise = false;
                        break;
                }
                aDirection = MoveDirection.NONE;

            }

            // When nothing is held on either device, all flags and latches reset, which catches
            // any release missed by the key-up checks.
            if (Input.GetKey(KeyCode.A) == false && Input.GetKey(KeyCode.D) == false && Input.GetAxis("XboxLeftAnalogHorizontal") == 0.0f && Input.GetAxis("XboxLeftAnalogVertical") == 0.0f)
            {
                clockwise = false;
                counterClockwise = false;
                stickDirection = MoveDirection.NONE;
                stickLock = StickDirection.NONE;
                aDirection = MoveDirection.NONE;
            }

            // The stick is read only when unlatched, and the dominant axis wins. Equal magnitudes,
            // including a centred stick, read nothing. Horizontal pushes compare y positions like
            // the keys do.
            if (stickLock == StickDirection.NONE)
            {

                if ((Mathf.Abs(Input.GetAxis("XboxLeftAnalogHorizontal")) >  Mathf.Abs(Input.GetAxis("XboxLeftAnalogVertical"))))
                {
                    if (Input.GetAxis("XboxLeftAnalogHorizontal") > 0.0f)
                    {
                        if (mUnit.transform.position.y >= mIndicator.getPlanet().transform.position.y)
                         {
                             clockwise = true;
                             stickDirection = MoveDirection.CW;
                         }
                         else
                         {
                             counterClockwise = true;
                             stickDirection = MoveDirection.CCW;
                         }
                         stickLock = StickDirection.RIGHT;
                    }
                    if (Input.GetAxis("XboxLeftAnalogHorizontal") < 0.0f)
                    {
                        if (mUnit.transform.position.y <= mIndicator.getPlanet().transform.position.y)
                        {
                            clockwise = true;
                            stickDirection = MoveDirection.CW;
                        }
                        else
                        {
                            counterClockwise = true;
                            stickDirection = MoveDirection.CCW;
                        }
                        stickLock = StickDirection.LEFT;
                    }
                }
                // Vertical pushes compare z positions instead: pushing up is CW when the unit is
                // at or before the planet centre in z, and pushing down is CW at or beyond it.
                if ((Mathf.Abs(Input.GetAxis("XboxLeftAnalogHorizontal")) <  Mathf.Abs(Input.GetAxis("XboxLeftAnalogVertical"))))
                {
                    if (Input.GetAxis("XboxLeftAnalogVertical") > 0.0f)
                    {
                        if (mUnit.transform.position.z <= mIndicator.getPlanet().transform.position.z)
                        {
                            clockwise = true;
                            stickDirection = MoveDirection.CW;
                        }
                        else
                        {
                            counterClockwise = true;
                            stickDirection = MoveDirection.CCW;
                        }
                        stickLock = StickDirection.UP;
                    }
                    if (Input.GetAxis("XboxLeftAnalogVertical") < 0.0f)
                    {
                        if (mUnit.transform.position.z >= mIndicator.getPlanet().transform.position.z)
                        {
                            clockwise = true;
                            stickDirection = MoveDirection.CW;
                        }
                        else
                        {
                            counterClockwise = true;
                            stickDirection = MoveDirection.CCW;
                        }
                        stickLock = StickDirection.DOWN;
                    }
                }


            }
            else
            {
                // A latch releases once the stick leaves its direction, by reaching zero or the
                // opposite sign or by the other axis becoming dominant. Only the flag the stick
                // set is cleared.
                if (stickLock == StickDirection.LEFT)
                {
                    if (Input.GetAxis("XboxLeftAnalogHorizontal") >= 0.0f || (Mathf.Abs(Input.GetAxis("XboxLeftAnalogHorizontal")) < Mathf.Abs(Input.GetAxis("XboxLeftAnalogVertical"))))
                    {
                        switch (stickDirection)
                        {
                            case MoveDirection.CW:
                                clockwise = false;
                                break;
                            case MoveDirection.CCW:
                                counterClockwise = false;
                                break;
                        }
                        stickDirection = MoveDirection.NONE;
                        stickLock = StickDirection.NONE;
                    }
                }
                if (stickLock == StickDirection.RIGHT)
                {
                    if (Input.GetAxis("XboxLeftAnalogHorizontal") <= 0.0f || ((Mathf.Abs(Input.GetAxis("XboxLeftAnalogHorizontal"))) < (Mathf.Abs(Input.GetAxis("XboxLeftAnalogVertical")))))
                    {
                        switch (stickDirection)
                        {
                            case MoveDirection.CW:
                                clockwise = false;
                                break;
                            case MoveDirection.CCW:
                                counterClockwise = false;
                                break;
                        }
                        stickDirection = MoveDirection.NONE;
                        stickLock = StickDirection.NONE;
                    }
                }
                if (stickLock == StickDirection.DOWN)
                {
                    if (Input.GetAxis("XboxLeftAnalogVertical") >= 0.0f || (Mathf.Abs(Input.GetAxis("XboxLeftAnalogHorizontal"))) > Mathf.Abs(Input.GetAxis("XboxLeftAnalogVertical")))
                    {
                        switch (stickDirection)
                        {
                            case MoveDirection.CW:
                                clockwise = false;
                                break;
                            case MoveDirection.CCW:
                                counterClockwise = false;
                                break;
                        }
                        stickDirection = MoveDirection.NONE;
                        stickLock = StickDirection.NONE;
                    }
                }
                if (stickLock == StickDirection.UP)
                {
                    if (Input.GetAxis("XboxLeftAnalogVertical") <= 0.0f || (Mathf.Abs(Input.GetAxis("XboxLeftAnalogHorizontal"))) > Mathf.Abs(Input.GetAxis("XboxLeftAnalogVertical")))
                    {
                        switch (stickDirection)
                        {
                            case MoveDirection.CW:
                                clockwise = false;
                                break;
                            case MoveDirection.CCW:
                                counterClockwise = false;
                                break;

                        }
                        stickDirection = MoveDirection.NONE;
                        stickLock = StickDirection.NONE;
                    }
                }
            }


            // Any held direction restores base drag and gives Move a local forward (+z) vector.
            if (clockwise || counterClockwise)
            {
                mUnit.rigidbody.drag = drag;
                vel.z++;
            }

            // When both flags are set, clockwise takes precedence; mTurned follows the direction
            // actually used.
            if (clockwise)
            {
                if (mTurned)
                {
                    mTurned = false;
                }
            }
            else if (counterClockwise)
            {
                if (!mTurned)
                {
                    mTurned = true;
                }
            }
            else if (!isJumping){
                if (mUnit.rigidbody.velocity.magnitude > Speed)
                {
                    mUnit.rigidbody.drag = drag * DecelerationFactor;
                }
                else
                {
                    mUnit.rigidbody.drag = drag;
                }
            }

            // Called every step; with no direction, vel is zero, normalizing keeps it zero, and no
            // force is added.
            Move(vel);


            // Only an exact zero vertical velocity ends the jump state here.
            if (mUnit.rigidbody.velocity.y == 0)
            {
                isJumping = false;
            }
            // Holding jump fires Jump once, and releasing it clears isJumping so the next press
            // jumps again.
            if (Input.GetKey(KeyCode.Space) || Input.GetButton("XboxRB") || Input.GetButton("XboxA"))
            {
                Jump();
            }
            else
            {
                isJumping = false;
            }

        }
    }

    /// <summary>
    /// The impulse is relative to the unit's own axes, so +z pushes along its current facing; no
    /// force is added once speed is at least Speed * 20.
    /// </summary>
    protected void Move(Vector3 vel)
    {
        vel.Normalize();
        vel *= Speed;
        if (mUnit.rigidbody.velocity.magnitude < Speed * 20)
        {
            mUnit.rigidbody.AddRelativeForce(vel, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// isJumping is set after the check, so holding the button gives one impulse only.
    /// </summary>
    protected void Jump()
    {
        if (!isJumping)
        {
            mUnit.rigidbody.drag = drag;
            mUnit.rigidbody.AddRelativeForce(0, JumpSpeed, 0, ForceMode.Impulse);
        }
        isJumping = true;
    }

    /// <summary>
    /// LookAt points local z at the planet centre, and -90 about x then points local y away from
    /// the centre, standing the unit upright. The XOR adds a 180 degree turn when exactly one
    /// holds: the unit lies beyond the planet in z, or mTurned is set.
    /// </summary>
    protected void standUp()
    {
            mUnit.transform.LookAt(mIndicator.getPlanet().transform.position);
            mUnit.transform.Rotate( -90, 0, 0, Space.Self);
            mUnit.transform.Rotate(0, yRot, 0, Space.Self);
            // check if it's upside-down
            if (mUnit.transform.position.z > mIndicator.getPlanet().transform.position.z ^ mTurned)
            {
                mUnit.transform.Rotate (0, 180, 0, Space.Self);
            }
    }

    private void faceMovement() {
        var velocity = mUnit.rigidbody.velocity;
        // A zero velocity would give a zero look direction, so a unit at rest keeps its heading.
        if (velocity != Vector3.zero) {
            mUnit.transform.rotation = Quaternion.LookRotation(velocity);
        }
    }
}
