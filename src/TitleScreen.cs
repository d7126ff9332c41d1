/*
 * Title screen that locks landscape orientation, loads the main menu on any mouse press or touch,
 * and draws a title image above a "Tap to Start" label.
 */
using UnityEngine;

public class TitleScreen : MonoBehaviour 
{
	public Texture2D Asset;
	public Font font;
	// Use this for initialization
	void Start () 
	{
		Screen.orientation = ScreenOrientation.LandscapeLeft;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetMouseButton(0) || Input.touchCount > 0)
		{
			Application.LoadLevel("MainMenu");
		}
	}
	
	void OnGUI()
	{
		GUIStyle style = new GUIStyle();
		style.normal.textColor = Color.white;
		style.alignment = TextAnchor.MiddleCenter;
		style.fontSize = Screen.height / 12;
		style.font = font;
		
		Vector2 unit = new Vector2(100, 100);
		GUI.Label(new Rect(Screen.width / 2 - unit.x / 2, Screen.height * 4 / 5, unit.x, unit.y), "Tap to Start", style);
		
		// Fits the 800×295 image to a quarter of the screen height. At 1080 px, h = 270 / 295 ≈
		// 0.915, so the image is about 732×270.
		float h = (Screen.height / 4 / 295f);
		GUI.DrawTexture(new Rect(Screen.width / 2 - (800 * h) / 2, Screen.height / 100, 800 * h, 295 * h), Asset);
		
	}
}
