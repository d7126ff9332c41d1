/*
 * Tracks the player's energy units and spends them, polling TabletInput each frame. Aiming arms a
 * shot worth MaxEnergy and releasing clears it, while boost input spends a unit through Boost.
 * Units return from EnergyGUI via GetEnergy or refill on touching a generating planet. With
 * EnergyGoal set, reaching WinEnergy mutes the camera's music, plays a sound and loads MainMenu
 * three seconds later.
 */
using UnityEngine;

public class EnergyCollector : MonoBehaviour
{
    public GameObject EnergyObj;
    public int CollectedEnergy;
    public int MaxEnergy = 3;
    
    public int ShootEnergy;
    public float ShootForce = 13;
    
    public float BoostForce = 25;
    
    public float RecoilFactor = 50;
    
    private bool ShootPressed;
    
    public static int ShootRange = 350;

    private float boost;

    public bool UseSqrtFactor;

    public float shotRadius = 6.0f;

    private GameObject shadowShot;

    public AudioClip boop;
    public AudioClip bing;

	public bool EnergyGoal;
	public int WinEnergy = 30;
	private float VictoryClock;

    public bool IncorporatePlayerVel;

	public bool DrawGUIBar = true;
	public Texture2D EmptyBar;
	public Texture2D BarFiller;
	
	public AudioClip woohoo;
	private bool woohooPlayed;

    public Font lauren;
    public bool ShootingTakesEnergy;
    public bool ChargeOnAll;
    void Start()
    {
        // BoostForce is copied only here, so changing it later has no effect. A starting count
        // above MaxEnergy is cut down to it.
        boost = BoostForce;
        if (CollectedEnergy > MaxEnergy)
        {
            CollectedEnergy = MaxEnergy;
        }
    }

    void Update()
    {
        AimObj aim = TabletInput.Aim();
        // Runs only after an aim once both aim and shoot are released, so ShootEnergy holds at
        // MaxEnergy while aiming continues.
        if (aim.dir.magnitude <= 0 && !TabletInput.Shoot() && ShootPressed)
        {
            ShootPressed = false;
            ShootEnergy = 0;
            shadowShot = null;
        }
        Vector2 boostVec = TabletInput.Boost();

        if (boostVec.magnitude > 0)
        {
            Boost(boostVec);
        }

    }

	void FixedUpdate ()
    {
        // Debug grant of three units, not capped at MaxEnergy.
        if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetButtonDown("XboxB"))
        {
            CollectedEnergy += 3;
        }

        AimObj aim = TabletInput.Aim();
        if (aim.dir.magnitude > 0)
        {
            ShootPressed = true;
            ShootEnergy = MaxEnergy;
        }
		
		// The sound plays once, muting the main camera's AudioSource; three seconds after the
		// goal is reached, MainMenu loads.
		if(EnergyGoal && CollectedEnergy >= WinEnergy)
		{
			VictoryClock += Time.deltaTime;
			if(!woohooPlayed)
			{
                
                AudioSource music = Camera.main.GetComponent("AudioSource") as AudioSource;
                if (music)
                {
                    music.mute = true;
                }
				audio.PlayOneShot(woohoo);
				woohooPlayed = true;
			}
			if(VictoryClock >= 3.0f)
			{
                Application.LoadLevel("MainMenu");
			}
		}

    }

    /// <summary>
    /// Adds x and clamps at zero but not at MaxEnergy: 2 plus -5 gives 0, and 2 plus 5 gives 7.
    /// Only gains play the sound.
    /// </summary>
    public void GetEnergy(int x)
    {
        CollectedEnergy += x;
        if (CollectedEnergy < 0)
        {
            CollectedEnergy = 0;
        }
        if (x > 0)
        {
            audio.PlayOneShot(bing);
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (CollectedEnergy == MaxEnergy)
        {
            
        } else
        {
            EnergyGenerator gen = collision.gameObject.GetComponentInChildren<EnergyGenerator>();
            
            if( gen ) {
                if (gen.isGenerating() || ChargeOnAll)
                {
                    // While the planet generates or ChargeOnAll is set, the count refills to
                    // MaxEnergy in one step.
                    if (CollectedEnergy < MaxEnergy)
                        CollectedEnergy = MaxEnergy;
                }
            }
        }
    }
	
    /// <summary>
    /// Needs shadowShot set and a child named ArmAnchor. The orb starts at shadowShot, is pushed
    /// along the arm-to-shadowShot direction, and carries ShootEnergy as a player orb.
    /// </summary>
    private void Shoot()
    {
        if (EnergyObj)
        {
            if (!ShootingTakesEnergy || CollectedEnergy > 0)
            {
                if (ShootingTakesEnergy)
                {
                    CollectedEnergy--;
                }
                GameObject shot = Instantiate(EnergyObj) as GameObject;
                audio.PlayOneShot(boop);
                Vector3 dir = shadowShot.transform.position - transform.Find("ArmAnchor").position;
                dir.Normalize();
                shot.transform.eulerAngles = new Vector3(0, 0, 0);
                shot.transform.position = shadowShot.transform.position;
                Energy energy = shot.GetComponent("Energy") as Energy;
                if (energy)
                {
                    energy.SetValue(ShootEnergy);
                    energy.SetPlayer();
                }
                Rigidbody rigidbody = shot.rigidbody;

                if (rigidbody)
                {
                    rigidbody.AddForce(dir * ShootForce);
                }
                Destroy(shadowShot);
                shadowShot = null;
            }
        }
    }

    private void Boost(Vector2 dir)
    {
        if( !rigidbody ) return;

        if (CollectedEnergy > 0)
        {
            CollectedEnergy--;
            dir.Normalize();
            dir *= boost;
            audio.PlayOneShot(bing);
            // Input x drives world z and input y drives world y, because play happens in the y-z
            // plane.
            rigidbody.AddForce(new Vector3(0, dir.y, dir.x), ForceMode.Impulse);

            //this is for shooting energy
            float offset = (1.0f / 1.5f) + shotRadius;
            // dir was scaled by boost above, so it is normalized again before setting the spawn
            // offset.
            dir.Normalize();
            // The spawn point sits behind the arm, opposite the boost: input (1, 0) with
            // shotRadius 6 puts realShot about 6.67 units toward negative z from the arm anchor.
            Vector3 realShot = transform.Find("PlayerBot_Bodyv3").Find("Root").Find("ArmAnchor").position - new Vector3(0, dir.y, dir.x) * offset;

            Vector3 newEnergyDir = realShot - transform.position;
            newEnergyDir.Normalize();

            float randomBoundaries = 2.0f;

            // Sprays 20 orbs worth 10 each, jittered up to 2 units in y and z. Each is pushed with
            // ShootForce plus or minus up to 50, which gives -37 to 63 with the default 13.
            for (int cur = 0; cur < 20; cur++)
            {
                Vector3 shootEngDir = newEnergyDir;
                shootEngDir.Normalize();
                GameObject shot = Instantiate(EnergyObj) as GameObject;
                shot.transform.position = realShot + new Vector3(0, Random.Range(-randomBoundaries, randomBoundaries), Random.Range(-randomBoundaries, randomBoundaries));
                Energy energy = shot.GetComponent("Energy") as Energy;
                if (energy)
                {
                    energy.SetValue(10);
                    energy.SetPlayer();
                }
                Rigidbody shotBody = shot.rigidbody;

                if (shotBody)
                {
                    float range = 50.0f;
                    shotBody.AddForce(shootEngDir * (ShootForce + Random.Range(-range, range)));
                }
            }
        }
    }

    public void OnGUI()
    {
        GUIStyle style = new GUIStyle();
        style.normal.textColor = Color.white;
        style.fontSize = Screen.height / 8;
        Vector2 textSize = new Vector2(130, 130);
        // The victory text needs strictly more than WinEnergy and ignores EnergyGoal.
        if (CollectedEnergy > WinEnergy)
        {
            style = new GUIStyle();
            style.normal.textColor = Color.white;
            style.alignment = TextAnchor.MiddleCenter;
            style.fontSize = Screen.height / 6;
            style.font = lauren;
            GUI.Label(new Rect((Screen.width / 2) - textSize.x / 2, Screen.height / 2 + textSize.y, textSize.x, textSize.y), "VICTORY!", style);
        }
		
		if(!DrawGUIBar)
		{
			return;
		}
		
		// The bar is one eighteenth of the screen height, and the empty texture is scaled to
		// match. At 720 pixels with a 200 by 50 texture, targH is 40 and the width 160, so each of
		// 3 units fills about 53 pixels.
		float targH = Screen.height / 18;
		float ratio = targH / EmptyBar.height;
		Vector2 pos = new Vector2(10, 10);
		Vector2 dims = new Vector2(EmptyBar.width * ratio, targH);
		float oneDims = dims.x / MaxEnergy;
		for(int i=0; i<CollectedEnergy; i++)
		{
			GUI.DrawTexture(new Rect(pos.x + i * oneDims, pos.y, oneDims, targH), BarFiller);
		}
		GUI.color = Color.white;
		// The frame is drawn after the fillers so it sits on top of them.
		GUI.DrawTexture(new Rect(pos.x, pos.y, dims.x, dims.y), EmptyBar);
    }
}
