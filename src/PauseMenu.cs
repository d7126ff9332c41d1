/*
 * Draws a pause button and, while paused, either a three-item menu or a paged popup image. Paused
 * is static and is reset in Start. The button toggles Paused together with Time.timeScale, and
 * every menu choice restores time before acting. Popups move to the next page on each new touch
 * and close after their last page.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseMenu : MonoBehaviour {
	public static bool	Paused		= false;
	
	public	List<Texture2D>	PopUps			= new List<Texture2D>();
	public	List<int>		PopupScreens	= new List<int>();
	public	Texture2D		PauseButton;
	public	Texture2D		MenuBG;
	public	Texture2D		MenuButton;
	
	public	Font			MenuFont;
	
	private	int				popupIndex		= -1;
	private	int				popupScreenIndex= 0;
	
	public	float			PauseButtonSize	= 0.3f;
	
	private int selectedIndex = -1;
	
	// Use this for initialization
	void Start () {
		Paused = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(popupIndex < 0)
			return;
		
		if(Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
		{
			popupScreenIndex++;
			// PopupScreens holds the page count for each popup texture.
			if(popupScreenIndex >= PopupScreens[popupIndex])
			{
				popupIndex = -1;
			}
		}
	}
	
	void OnGUI()
	{
		GUIStyle btnStyle = new GUIStyle();
		btnStyle.alignment = TextAnchor.MiddleCenter;
		btnStyle.normal.textColor = Color.white;
		btnStyle.font = MenuFont;
		btnStyle.fontSize = Screen.height / 15;
		
		float dpi = Screen.dpi;
		// Screen.dpi is 0 when unknown, so 200 is assumed; the button is PauseButtonSize inches
		// square.
		if(dpi <= 0)
		{
			dpi = 200;
		}
		
		Vector2 btnSize = new Vector2(PauseButtonSize * dpi, PauseButtonSize * dpi);
		
		if(GUI.Button(new Rect(Screen.width - btnSize.x - 10, (Screen.height/9) + (Screen.height/18), btnSize.x, btnSize.y), PauseButton, new GUIStyle()))
		{
			Paused = !Paused;
			selectedIndex = -1;
			if(Time.timeScale == 0)
			{
				Time.timeScale = 1;
			}
			else
			{
				Time.timeScale = 0;
			}
		}
		
		if(Paused && popupIndex < 0)
		{
			string[] btnText = new string[]{ "Resume", "Restart", "To Menu"};
			Texture2D[] btnImg = new Texture2D[] {MenuButton, MenuButton, MenuButton}; 
			
			// The layout uses reference units in which 1500 spans four fifths of the screen
			// height; the background is 800 by 1800 of these units.
			float ratio = Screen.height * 4.0f/5.0f / 1500;
			
			btnSize = new Vector2(800 * ratio, 1800 * ratio);
			GUI.DrawTexture(new Rect(Screen.width/2 - btnSize.x/2, Screen.height/2 - btnSize.y/2, btnSize.x, btnSize.y), MenuBG);
			
			btnSize.y -= Screen.height / 7f;
			
			// The image and text grids share one rect, with the text drawn on top, and only the
			// image grid's click is used. Passing -1 as the selection means a click reports its
			// index only in that frame.
			selectedIndex = GUI.SelectionGrid(new Rect(Screen.width/2 - btnSize.x/2, Screen.height/2 - btnSize.y/2, btnSize.x, btnSize.y), -1, btnImg, 1, btnStyle);
			GUI.SelectionGrid(new Rect(Screen.width/2 - btnSize.x/2, Screen.height/2 - btnSize.y/2, btnSize.x, btnSize.y), -1, btnText, 1, btnStyle);
			
			switch(selectedIndex)
			{
			case 0:
				Paused = false;
				Time.timeScale = 1;
				break;
			case 1:
				Time.timeScale = 1;
				Paused = false;
				Application.LoadLevel(Application.loadedLevel);
				break;
			case 2:
				Time.timeScale = 1;
				Paused = false;
				// Leaving for the menu lowers the saved last level by one, never below 0.
				int levelint = PlayerPrefs.GetInt(MenuGUI.LastLevel, 0)-1;
				if(levelint < 0)
					levelint = 0;
				PlayerPrefs.SetInt(MenuGUI.LastLevel, levelint);
				Application.LoadLevel("MainMenu");
				break;
			}
		}
		else if(Paused)
		{
			btnSize = new Vector2((Screen.height * 8 / 9), (Screen.height * 8 / 9));
			
			Vector2 btnPos = new Vector2(Screen.width/2 - btnSize.x/2, Screen.height/2 - btnSize.y/2);
			// Each popup texture is a horizontal strip of pages: with 4 pages, page 1 shows u from
			// 0.25 with width 0.25.
			GUI.DrawTextureWithTexCoords(new Rect(btnPos.x, btnPos.y, btnSize.x, btnSize.y), 
											PopUps[popupIndex], 
											new Rect((float)popupScreenIndex/PopupScreens[popupIndex], 
														0, 
														1.0f/PopupScreens[popupIndex], 
														1));
		}
	}
}
