/*
 * Draws a pause button that toggles the static Paused flag, which MenuGUI also reads, and shows
 * the credits image while paused. While paused, any click or touch outside the button clears the
 * flag.
 */
using UnityEngine;

public class HelpMenu : MonoBehaviour {
	public Font MenuFont;
	public Texture2D PauseButton;
	public float PauseButtonSize = 0.3f; // *dpi
	public static bool Paused = false;
	private Rect ButtonRect;
	public Texture2D Credits;

	// Use this for initialization
	void Start () {
		float dpi = Screen.dpi;
		if(dpi <= 0)
			dpi = 200;

		// PauseButtonSize is in inches: 0.3 at the 200 dpi fallback gives a 60-pixel square, set
		// 10 pixels in from the bottom-right corner.
		Vector2 s = new Vector2(PauseButtonSize*dpi,PauseButtonSize*dpi);
		ButtonRect = new Rect(Screen.width - s.x - 10, Screen.height - s.y - 10, s.x, s.y);
	}
	
	// Update is called once per frame
	void Update () {
		if(!Paused)
			return;

		if(Input.touchCount > 0){
			// Touch and mouse y count up from the bottom, while GUI rects count down from the top.
			var turnedY = Screen.height - Input.touches[0].position.y;
			if(!ButtonRect.Contains(new Vector2(Input.touches[0].position.x,turnedY))){
				Paused = false;
			}
		}

		if(Input.GetMouseButtonDown(0)){
			var turnedY = Screen.height - Input.mousePosition.y;
			if(!ButtonRect.Contains(new Vector2(Input.mousePosition.x,turnedY))){
				Paused = false;
			}
		}
	}
	
	void OnGUI(){
		GUIStyle style = new GUIStyle();
		style.normal.textColor = Color.white;
		style.alignment = TextAnchor.MiddleCenter;
		style.fontSize = 60;
		style.font = MenuFont;

		if(GUI.Button(ButtonRect,PauseButton,new GUIStyle())){
			Paused = !Paused;
		}

		if(Paused){
			// Fits the 2904x2095 image to four fifths of the screen height: at 1000 pixels it
			// becomes about 1109 by 800, centred.
			float scale = (Screen.height * (4f/5f))/2095f;
			Vector2 size = new Vector2(2904 * scale, 2095 * scale);
			Vector2 start = new Vector2((Screen.width/2) - (size.x/2),(Screen.height/2) - (size.y/2));
			GUI.DrawTexture(new Rect(start.x,start.y,size.x,size.y),Credits);
		}
	}
}
