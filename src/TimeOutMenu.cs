/*
 * An idle timer that, after a stretch with no key or touch, sets a PlayVideo flag in PlayerPrefs
 * and loads the main menu from any other level. Because the flag is stored in PlayerPrefs, it
 * carries across the level load. While the flag is 1, OnGUI shows a full-screen slideshow that
 * cross-fades between images and keeps HelpMenu paused. Update advances the slides and the fade,
 * and any key or touch clears the flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeOutMenu : MonoBehaviour 
{
	//for not opning a menu
	float Timer;
	public float MenuTimeUntilTimeOut = 15;
	public float InGameTimeUntilTimeOut = 45;
	float TimeUntilTimeOut;
	
	public static string PlayVideo = "playVideo";
	
	public Font TitMonkeys;
	
    public Texture2D Black;
	//for being open
	public List<Texture2D> Slideshow;
	int index;
	public float TimePer = 3;
	float SlideshowTimer;
	bool display;
	
	float alpha = 1;
	public float deltAlph = 1;
	
	bool start = true;
	
	void Start()
    {
        index = 0;
        start = true;
        // Forces a negative step so alpha always fades down from 1 after each slide change.
        deltAlph = -Mathf.Abs(deltAlph);
		
	}
	
	// Update is called once per frame
	void Update () 
	{	
		if(display == true)
		{
			HelpMenu.Paused = true;
			
			alpha += deltAlph * Time.deltaTime;
			
			SlideshowTimer += Time.deltaTime;
			// Each slide lasts TimePer seconds and then the slideshow wraps to the first. Alpha
			// resets to 1 so the old slide fades out again.
			if(SlideshowTimer > TimePer)
			{
				start = false;
				alpha = 1;
				SlideshowTimer = 0;
				index++;
				if(index >= Slideshow.Count)
				{
					index = 0;
				}
			}
		}
		else
		{
			SlideshowTimer = 0;	
		}
	}

	void OnGUI()
	{
		GUIStyle style = new GUIStyle ();
		style.normal.textColor = Color.white;
		style.fontSize = (Screen.height / 10);
		style.font = TitMonkeys;
		style.alignment = TextAnchor.MiddleCenter;
		
		if(PlayerPrefs.GetInt(PlayVideo) == 1)
		{
			display = true;
			if(index < Slideshow.Count)
			{
				GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), Black, ScaleMode.StretchToFill);
				// Slides are scaled to the screen width with a 1920:1068 aspect. A width of 1280
				// gives a 1280×712 image centred vertically.
				float scale = Screen.width/1920f;
				Vector2 size = new Vector2(1920 * scale,1068 * scale);
				GUI.DrawTexture(new Rect(Screen.width / 2 - size.x / 2, Screen.height / 2 - size.y / 2, size.x, size.y), Slideshow[index]);
				
				//transparency stuff!
				GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,alpha);
				if(alpha > 0)
				{
					int z = index - 1;
					if(z<0)
					{
						z = Slideshow.Count - 1;	
					}
	
					// The previous slide is drawn over the current one with fading alpha to make
					// the cross-fade. Before the first change, start hides the wrapped-around last
					// slide.
					if(z != Slideshow.Count - 1 || start == false)
					{
						GUI.DrawTexture(new Rect(Screen.width / 2 - size.x / 2, Screen.height / 2 - size.y / 2, size.x, size.y), Slideshow[z]);
					}
				}
			}
			GUI.color = new Color(GUI.color.r,GUI.color.g,GUI.color.b,1);
		
			GUI.TextArea(new Rect(Screen.width / 2 - 50, Screen.height - 100, 100, 70), "Tap to Continue", style);
			
			if(Input.anyKey || Input.touchCount > 0)
			{
				HelpMenu.Paused = false;
				PlayerPrefs.SetInt(PlayVideo, 0);
			}
		}
		else
		{
			display = false;
			float timePasses = Time.deltaTime;
			TimeUntilTimeOut = InGameTimeUntilTimeOut;
			//if we're in the main menu
			if(Time.timeScale == 0 || Application.loadedLevelName == "MainMenu")
			{
				TimeUntilTimeOut = MenuTimeUntilTimeOut;	
				// Time.deltaTime is 0 when timeScale is 0, so the menu timer advances a fixed 0.02
				// per call instead.
				timePasses = 0.02f; 
			}
		
			Timer += timePasses;
			
			if(Input.anyKey || Input.touchCount > 0)
			{
				Timer = 0;
			}
		
			if(Timer >= TimeUntilTimeOut)
			{
				PlayerPrefs.SetInt(PlayVideo, 1);
				if(Application.loadedLevelName != "MainMenu")
				{
					// Restores normal time so the menu scene is not left frozen by a paused game.
					Time.timeScale = 1;
					    			int curLevel = PlayerPrefs.GetInt(MenuGUI.LastLevel, 0) - 1;
					    			
					    			if (curLevel < 0) curLevel = 0;
					    			PlayerPrefs.SetInt (MenuGUI.LastLevel, 0);
					Application.LoadLevel("MainMenu");
				}
			}
		}

	}
}
