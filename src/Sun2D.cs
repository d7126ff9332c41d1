/*
 * A sun that loses one unit of energy every ShrinkTime seconds and scales its size, gravity and
 * shader intensity by CurrentEnergy / GoalEnergy. FixedUpdate does the timed drain and eases the
 * scale toward a target that both the drain and AddEnergy set. When energy reaches GoalEnergy the
 * Victory flag starts a 3-second clock and then the main menu loads. Running out of energy, or the
 * player hitting the sun with no last planet to reset to, lowers the stored level in PlayerPrefs
 * by one, with a floor of 0, and returns to the main menu. OnGUI draws an energy meter and the
 * victory text.
 */
using UnityEngine;

public class Sun2D : Planet2D 
{
	public float ShrinkTime = 1;
	private float ShrinkTimer;
	public float StartEnergy = 800;
	public float CurrentEnergy;
	public float GoalEnergy = 880;
	
	public Texture2D SunTexture;
	public Texture2D SunBorder;
	
	public bool DynamicGravity = true;
	public float MinGravity;
	
	private Vector3 StartScale;
	private float StartGrav;
	
	private Vector3 targetScale = Vector3.one;
	public float ScaleSpeed = 0.2f;
	
	public Light SunLight;
	public GameObject SunRay;
	
	void Start()
	{
		CurrentEnergy = StartEnergy;
		StartScale = transform.localScale;
		StartGrav = Gravity;
		// The sun starts below full size. With the defaults, 800 / 880 ≈ 0.91 of StartScale.
		transform.localScale = StartScale * (StartEnergy / GoalEnergy);
		targetScale = transform.localScale;
		
		SunLight = null;
	}
	
	void FixedUpdate()
	{
		ShrinkTimer += Time.deltaTime;
		if(ShrinkTimer >= ShrinkTime && Victory == false)
		{
			ShrinkTimer = 0;
			// Energy drops by one per tick only while Victory is unset, so once the sun has won it
			// stops shrinking.
			CurrentEnergy--;
			if(CurrentEnergy <= 0)
			{
				int curLevel = PlayerPrefs.GetInt(MenuGUI.LastLevel, 0) - 1;
					
				if (curLevel < 0) curLevel = 0;
				PlayerPrefs.SetInt(MenuGUI.LastLevel, curLevel);
				
				Application.LoadLevel("MainMenu");
			}
			targetScale = StartScale * (CurrentEnergy / GoalEnergy);
		}
		
		// The scale moves toward targetScale by at most ScaleSpeed per FixedUpdate on every axis.
		// The z component alone picks the direction, and the scale snaps to the target once it is
		// within ScaleSpeed.
		if((transform.localScale - targetScale).magnitude > ScaleSpeed)
		{
			int dir = 1;
			if(targetScale.z < transform.localScale.z)
			{
				dir = -1;
			}
			transform.localScale += Vector3.one * dir * ScaleSpeed;
		}
		else if(transform.localScale != targetScale)
		{
			transform.localScale = targetScale;
		}
		
		if(CurrentEnergy >= GoalEnergy)
		{
			Victory = true;
		}
		
		if(DynamicGravity == true)
		{
			// Gravity is proportional to energy. At 440 of 880 it is half of StartGrav, and it
			// never drops below MinGravity.
			Gravity = (CurrentEnergy / GoalEnergy) * StartGrav;
			if(Gravity < MinGravity)
			{
				Gravity = MinGravity;
			}
		}
		
		if(Victory == true)
		{										
			VictoryClock += Time.deltaTime;
			
			if(VictoryClock >= 3f)
			{
				Application.LoadLevel("MainMenu");
			}
		}
		
		if(SunLight)
		{
			SunLight.intensity = 8f * (CurrentEnergy / GoalEnergy);
		}
		
		applyEnergyGravity();
		applyGravity();
		
		//shader stuff
		float energy = (CurrentEnergy * ShrinkTime + (ShrinkTime - ShrinkTimer)) / (GoalEnergy * ShrinkTime);
		float intensity = 1f - energy;
		
		
		renderer.material.SetFloat("_Intensity", intensity);
		if(SunRay != null)
		{
		  	SunRay.renderer.material.SetFloat("_Intensity", intensity);
		}
	}
	
	public void OnGUI()
	{
		Vector2 unit = new Vector2(110, 110);
		// The meter fills up to 85 px inside a 110 px box set 10 px from the top-right corner. The
		// (unit - s) / 2 offsets keep it centred, for example 12.5 px at full energy.
		float s = 85 * (CurrentEnergy / GoalEnergy);
		GUI.DrawTexture(new Rect(Screen.width - unit.x + (unit.x - s) / 2 - 10, 10 + (unit.y - s) / 2, s, s), SunTexture, ScaleMode.ScaleToFit);
		GUI.DrawTexture(new Rect(Screen.width - unit.x - 10, 10, unit.x, unit.y), SunBorder, ScaleMode.ScaleToFit);
		
		if(Victory == true)
		{
			// woohooPlayed stops the victory sound and the music mute from repeating on every
			// OnGUI call.
			if(woohooPlayed == false)
			{
				AudioSource music = Camera.main.GetComponent("AudioSource") as AudioSource;
				if(music)
					music.mute = true;
				
				audio.PlayOneShot(woohoo);
				woohooPlayed = true;
			}
			Vector2 Size = new Vector2(130, 130);
			GUIStyle style = new GUIStyle();
			style.normal.textColor = Color.white;
			style.alignment = TextAnchor.MiddleCenter;
			style.fontSize = Screen.height / 6;
			style.font = lauren;
			
			GUI.TextArea(new Rect(Screen.width / 2 - Size.x / 2, Screen.height / 2 + Size.y , Size.x, Size.y), "VICTORY!", style);
		}	
	}
	
	public void AddEnergy(int amount)
	{
		CurrentEnergy += amount;
		targetScale = StartScale * (CurrentEnergy / GoalEnergy);
	}
	
	void OnCollisionEnter(Collision collision) 
	{
		if (SpaceObject.Player != null && collision.gameObject == SpaceObject.Player) 
		{
			if(SpaceObject.Player.GetComponent<SpacePlayer2D>().lastVisited != null)
			{
				SpaceObject.Player.GetComponent<SpacePlayer2D>().ResetToLastPlanet();
			}
			else
			{
				int curLevel = PlayerPrefs.GetInt(MenuGUI.LastLevel, 0) - 1;
					
				if (curLevel < 0) curLevel = 0;
				PlayerPrefs.SetInt (MenuGUI.LastLevel, curLevel);
				
				Application.LoadLevel("MainMenu");
			}
		}
	}
}
