/*
 * Each planet registers itself in the shared SpaceObject.Planets list and, every physics step,
 * pulls every registered energy, every registered enemy and the player toward its centre through
 * SpaceObject.CalcGrav, applying the result as an acceleration. The player's pull uses either the
 * single Gravity value or, when the attached EnergyGenerator asks for the newer system, one of
 * four level values picked by setGravLevel. A planet marked WinPlanet sets Victory when the player
 * touches it. OnGUI then plays a sound and shows a banner, and FixedUpdate loads the main menu
 * three seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

public class Planet2D : SpaceObject
{
    public float Gravity = 10.0f;
    private EnergyGenerator generator;

    public bool WinPlanet;
    protected bool Victory;
    protected float VictoryClock;

    private int gravLevel = 0;
    public float LV0Grav = 50;
    public float LV1Grav = 150;
    public float LV2Grav = 300;
    public float LV3Grav = 400;
    /// <summary>
    /// Written by CalcGrav on each applyGravity call, so it holds this planet's pull on the player
    /// from the latest physics step. When the pull is weak and this is the player's closest planet,
    /// it reads 20.
    /// </summary>
    public float ActiveGravity;
    public bool GravityFromSurface;
    private bool UseNewGravitySystem = false;

    public AudioClip woohoo;
    protected bool woohooPlayed;
    public Font lauren;

    public  EnergyGenerator    getGenerator()       { return generator; }

    void Awake()
    {
        generator = gameObject.GetComponent<EnergyGenerator>();
        // The gravity system is copied once here, so changing the generator's flag later has no
        // effect. Without a generator the single Gravity value is used.
        if (generator)
        {
            UseNewGravitySystem = generator.UseNewGravitySystem;
        }
        else
        {
            UseNewGravitySystem = false;
        }
        SpaceObject.Planets.Add(this);
    }

    void FixedUpdate()
    {
        if (SpaceObject.Energies.Count > 0)
            applyEnergyGravity();

        if (SpaceObject.Enemies.Count > 0)
            applyEnemyGravity();

        if (SpaceObject.Player != null)
            applyGravity();

        if (WinPlanet && Victory)
        {
            VictoryClock += UnityEngine.Time.deltaTime;
            // VictoryClock only advances while Victory holds, which keeps the banner on screen for
            // three seconds before the menu loads.
            if (VictoryClock >= 3.0f)
            {
                Application.LoadLevel("MainMenu");
            }
        }
    }

	void OnDestroy() 
	{ 
		SpaceObject.Planets.Remove(this); 
	}

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            // Touching a planet that is not a win planet changes nothing here.
            if (WinPlanet)
                Victory = true;
        }
    }

    void OnGUI()
    {
        if (Victory)
        {
            // OnGUI can run several times per frame, so woohooPlayed lets the sound start only
            // once. The main camera's audio is stopped first.
            if (!woohooPlayed)
            {
                AudioSource a = UnityEngine.Camera.main.GetComponent("AudioSource") as AudioSource;
                if (a)
                {
                    a.Stop();
                }
                audio.PlayOneShot(woohoo);
                woohooPlayed = true;
            }

            Vector2 vAreaSize = new Vector2(130, 130);
            GUIStyle guiStyle = new GUIStyle();
            guiStyle.normal.textColor = Color.white;
            guiStyle.alignment = TextAnchor.MiddleCenter;
            // Text scales with the window: a 1080-pixel-high screen gives a 180-point font, and
            // the box sits 130 pixels below the centre line.
            guiStyle.fontSize = UnityEngine.Screen.height / 6;
            guiStyle.font = lauren;
            GUI.Label(new Rect(Screen.width / 2 - vAreaSize.x / 2, Screen.height / 2 + vAreaSize.y, vAreaSize.x, vAreaSize.y), "VICTORY!", guiStyle);
        }
    }

    public void setGravLevel(int level)
    {
        this.gravLevel = level;
    }

	protected void applyGravity () 
	{ 
		if (SpaceObject.Player != null) 
		{ 
			bool humanDweller = false; 
			// The player's closest planet passes ignoreRestrict, so CalcGrav never returns zero
			// for it: a pull of 2 or less is raised to 20.
			if (this == SpaceObject.PlayerScript.closestPlanet) humanDweller = true; 
			float distanceOffset = 0; 
			// Measures distance from near the surface. A planet with z scale 100 gives an offset
			// of 40, so a body 60 units from the centre counts as 20 away.
			if (GravityFromSurface) 
				distanceOffset = transform.localScale.z / 2 - 10.0f; 
			 
			Vector3 grav; 
			if(!UseNewGravitySystem) 
			{ 
				grav = SpaceObject.CalcGrav(gameObject, SpaceObject.Player, Gravity, out ActiveGravity, distanceOffset, humanDweller); 
			} 
			else 
			{ 
				float selectedGrav = 0; 
				// A gravLevel outside 0 to 3 leaves selectedGrav at 0. Other planets then exert
				// nothing on the player, and the closest planet exerts a flat 20.
				switch (this.gravLevel) 
				{ 
				case 0 : 
					selectedGrav = LV0Grav; 
					break; 
				case 1 : 
					selectedGrav = LV1Grav; 
					break; 
				case 2 : 
					selectedGrav = LV2Grav; 
					break; 
				case 3 : 
					selectedGrav = LV3Grav; 
					break; 
				} 
				grav = SpaceObject.CalcGrav(gameObject, SpaceObject.Player, selectedGrav, out ActiveGravity, distanceOffset, humanDweller); 
			} 
			 
			if (grav.magnitude > 0) 
			{ 
				if (SpaceObject.Player.rigidbody) 
				{ 
					// While the player stands on a surface, only its closest planet pushes it.
					if (!SpaceObject.PlayerScript.OnPlanetSurface() || humanDweller) { 
						SpaceObject.Player.rigidbody.AddForce (grav, ForceMode.Acceleration); 
					} 
				} 
				// Called for every planet whose pull is nonzero, even when the force was skipped
				// above, so the player and its indicator hear from each such planet every step.
				SpaceObject.PlayerScript.SetGravityUpdate(this); 
				OnPlanetIndicator indicator = SpaceObject.Player.GetComponent<OnPlanetIndicator>(); 
				if (indicator) indicator.SetGravityUpdate(this); 
			} 
		} 
	}

    protected void applyEnergyGravity()
    {
        foreach (Energy energy in SpaceObject.Energies)
        {
            float distanceOffset = 0;
            if (GravityFromSurface)
                distanceOffset = transform.localScale.z / 2 - 10.0f;
            float activeGravity;
            // Energies always use the single Gravity value with no override, so any pull of 2 or
            // less is dropped.
            Vector3 grav = SpaceObject.CalcGrav(gameObject, energy.gameObject, Gravity, out activeGravity, distanceOffset, false);
            
            if (grav.magnitude > 0 && energy.rigidbody)
            {
                energy.rigidbody.AddForce(grav, ForceMode.Acceleration);
            }
        }
    }

    protected void applyEnemyGravity()
    {
        foreach (GameObject enemy in SpaceObject.Enemies)
        {
            float distanceOffset = 0;
            if (GravityFromSurface)
                distanceOffset = transform.localScale.z / 2 - 10.0f;
            float activeGravity;
            // Enemies follow the same rule as energies. Unlike the player's indicator, an enemy's
            // indicator is told about this planet only when the force is actually applied.
            Vector3 grav = SpaceObject.CalcGrav(gameObject, enemy, Gravity, out activeGravity, distanceOffset, false);

            if (grav.magnitude > 0 && enemy.rigidbody)
            {
                enemy.rigidbody.AddForce(grav, ForceMode.Acceleration);
                OnPlanetIndicator indicator = enemy.GetComponent<OnPlanetIndicator>();
                if (indicator) indicator.SetGravityUpdate(this);
            }
        }
    }



}
