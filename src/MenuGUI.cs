/*
 * Runs a level-select ring: one planet per level around a central sun, rotated so that the
 * selected planet sits at the top. Start builds the ring from the inspector lists and restores the
 * selection saved in PlayerPrefs. OnGUI and handleMenuInput change targetButton, and Update turns
 * the ring one buttonGap over RotateTime. Space, a click or a touch near the screen centre loads
 * the selected level.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuGUI : MonoBehaviour {

	private List<GameObject> buttons = new List<GameObject>();
	public GameObject ClickPlanet;
	public GameObject SunButton;
	public double bufferAmount = 0.5; // seconds
	public float RotateTime = 0.5f; // seconds
	public int ButtonsAcross = 2;
	public float Radius = 50;
	public List<string> Levels = new List<string>();
	public List<string> LevelNames = new List<string>();
	public List<Material> PlanetMaterials = new List<Material>();
	public List<GameObject> PlanetFoliage = new List<GameObject>();
	private GameObject menuHolder;
	private int targetButton;
	private bool clockwise = true;
	private double bufferTime;
	public static string LastLevel = "lastLevel";
	public static string NumLevels = "numLevels";
	public Font lauren;
	private bool startInput;
	private bool startChecking;
	private float buttonGap;
	private bool rotating;
	private float rotateTimer;
	public bool OnTabletTest;
	public GameObject BKG;
	public Texture2D LeftButton;
	public Texture2D RightButton;
	public float ButtonSize = 0.5f;
	private bool rightPressed;
	private bool leftPressed;
	
	// Use this for initialization
	void Start () {
		float dpi = Screen.dpi;
		if(dpi <= 0)
			dpi = 200;
		// ButtonSize is set in inches and becomes pixels here: 0.5 at the 200 dpi fallback gives
		// 100.
		ButtonSize*=dpi;

		targetButton = PlayerPrefs.GetInt(LastLevel,0);

		// The angle in degrees between neighbouring planets: 4 levels give 90.
		buttonGap = 360f/LevelNames.Count;

		Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth/2,Camera.main.pixelHeight/2,0));

		var b = Instantiate(SunButton) as GameObject;

		b.transform.position = new Vector3(pos.x, pos.y, 0);
		b.transform.localScale *= 0.5f;

		menuHolder = new GameObject();
		menuHolder.transform.position = pos;

		for(int k = 0; k < LevelNames.Count; k++){
			var bo = Instantiate(ClickPlanet) as GameObject;
			bo.layer = 10;

			// Planet 0 starts at the top (pi/2), and each index steps buttonGap clockwise, so with
			// 4 levels planet 1 sits at the right.
			Vector3 tmp = new Vector3(Mathf.Cos(-k*Mathf.Deg2Rad*buttonGap + Mathf.PI/2)*Radius,
			                          Mathf.Sin(-k*Mathf.Deg2Rad*buttonGap + Mathf.PI/2)*Radius,0) + pos;
			tmp.z = 0;
			bo.transform.position = tmp;

			LevelNameHolder lvlHolder = bo.GetComponent<LevelNameHolder>();

			int i = k;

			// Materials and foliage repeat in a cycle when there are fewer of them than levels:
			// level 5 with 3 materials uses material 2.
			while(i >= PlanetMaterials.Count){
				i-=PlanetMaterials.Count;
			}
			int j = k;
			while(j >= PlanetFoliage.Count){
				j-= PlanetFoliage.Count;
			}

			bo.renderer.material = PlanetMaterials[i];
			bo.renderer.material.SetFloat("_Intensity",1);

			var foliage = Instantiate(PlanetFoliage[j]) as GameObject;
			foliage.transform.parent = bo.transform;
			foliage.transform.localPosition = Vector3.zero;
			foliage.SetActive(false);

			lvlHolder.Foliage = foliage;
			// Levels and LevelNames are matched by index, so Levels needs an entry for every name.
			lvlHolder.LevelName = Levels[k];

			buttons.Add(bo);
			bo.transform.parent = menuHolder.transform;
		}

		PlayerPrefs.SetInt(NumLevels,buttons.Count);
		// The selected planet is marked by an _Intensity of 0 and visible foliage. Every other
		// planet keeps 1 and hidden foliage.
		buttons[targetButton].GetComponent<LevelNameHolder>().Foliage.SetActive(true);
		buttons[targetButton].renderer.material.SetFloat("_Intensity",0);

		// Turning the holder by buttonGap times the index brings that planet to the top: index 1
		// of 4 turns 90 degrees.
		menuHolder.transform.Rotate(transform.forward,buttonGap*targetButton);

		if(!OnTabletTest){
			transform.position = new Vector3(transform.position.x, buttons[targetButton].transform.position.y, transform.position.z);
			camera.orthographicSize = 20;
			BKG.transform.localScale *= 0.2f;
		}
	}

	void OnGUI()
	{
		if(HelpMenu.Paused)
			return;

		// Nothing is drawn or clickable unless the PlayVideo preference is 0, and OnDestroy sets
		// it back to 0.
		if(PlayerPrefs.GetInt(TimeOutMenu.PlayVideo) == 0){

			GUIStyle style = new GUIStyle();
			style.normal.textColor = Color.white;
			style.alignment = TextAnchor.MiddleCenter;
			style.fontSize = 24;
			style.font = lauren;

			foreach(GameObject elem in buttons){
				Vector3 p = Camera.main.WorldToScreenPoint(elem.transform.position);
				// WorldToScreenPoint counts y from the bottom. Each label is about 7 pixels per
				// character by 20 high, centred on its planet.
				p.y = Camera.main.pixelHeight - p.y;
				float txtLen = LevelNames[buttons.IndexOf(elem)].Length;
				Vector2 s = new Vector2(txtLen*7,20);
				
				GUI.Label(new Rect(p.x - s.x/2,p.y - s.y/2,s.x,s.y),LevelNames[buttons.IndexOf(elem)],style);
			}

			style.fontSize = 40;
			string startText = "Start!";
			float tl = startText.Length;
			Vector2 ts = new Vector2(tl*7,20);

			GUI.Label(new Rect(Screen.width/2 - ts.x/2,Screen.height/2 - ts.y/2,ts.x,ts.y),startText,style);

			int old = targetButton;

			// Clicks are ignored while the ring is turning. The left arrow wraps from the first
			// planet to the last.
			if(GUI.Button(new Rect((Screen.width/16),Screen.height/2 - ButtonSize/2,ButtonSize,ButtonSize),LeftButton,new GUIStyle())){
				if(!rotating){
					leftPressed = true;
					int b = targetButton - 1;
					if(b >= 0){
						targetButton = b;
					}else{
						targetButton = buttons.Count - 1;
					}
					clockwise = false;
				}
			}else{
				leftPressed = false;
			}
			
			if(GUI.Button(new Rect(Screen.width*15/16 - ButtonSize,Screen.height/2 - ButtonSize/2,ButtonSize,ButtonSize),RightButton,new GUIStyle())){
				if(!rotating){
					rightPressed = true;
					int b = targetButton + 1;
					if(b < buttons.Count){
						targetButton = b;
					}else{
						targetButton = 0;
					}
					clockwise = true;
				}
			}else{
				rightPressed = false;
			}
			

			// A change moves the highlight to the new planet, starts the turn and restarts the
			// repeat delay.
			if(old != targetButton){	
				buttons[old].renderer.material.SetFloat("_Intensity",1);
				buttons[old].GetComponent<LevelNameHolder>().Foliage.SetActive(false);
				buttons[targetButton].renderer.material.SetFloat("_Intensity",0);
				buttons[targetButton].GetComponent<LevelNameHolder>().Foliage.SetActive(true);
				bufferTime = bufferAmount;
				rotating = true;
			}
		}
	}

	/// <summary>
	/// Update calls this only once the delay has run out. The stick moves within a row of
	/// ButtonsAcross without wrapping: with 2 across, a move right from 1 to 2 is refused because
	/// 2/2 differs from 1/2. Vertical input steps a whole row, and A and D wrap around the ring.
	/// </summary>
	private void handleMenuInput(){
		int old = targetButton;

		double XboxInputX = Input.GetAxis("XboxLeftAnalogHorizontal");

		if(XboxInputX > 0f){
			int b = targetButton + 1;
			if(b < buttons.Count && b/ButtonsAcross == targetButton/ButtonsAcross){
				targetButton = b;
			}
			// The direction is set even when the index does not change. It only takes effect once
			// a change starts a turn.
			clockwise = true;
		}else if(XboxInputX < 0f){
			int b = targetButton - 1;
			if(b >= 0 && b/ButtonsAcross == targetButton/ButtonsAcross){
				targetButton = b;
			}
			clockwise = false;
		}

		double XboxInputY = Input.GetAxis("XboxLeftAnalogVertical");
		
		if(XboxInputY > 0f){
			int b = targetButton - ButtonsAcross;
			if(b >= 0){
				targetButton = b;
			}
			clockwise = false;
		}else if(XboxInputY < 0f){
			int b = targetButton + ButtonsAcross;
			if(b < buttons.Count){
				targetButton = b;
			}
			clockwise = true;
		}

		if(Input.GetKey(KeyCode.D)){
			int b = targetButton + 1;
			if(b < buttons.Count){
				targetButton = b;
			}else{
				targetButton = 0;
			}
			clockwise = true;
		}else if(Input.GetKey(KeyCode.A)){
			int b = targetButton - 1;
			if(b >= 0){
				targetButton = b;
			}else{
				targetButton = buttons.Count - 1;
			}
			clockwise = false;
		}



		if(old != targetButton){	
			buttons[old].renderer.material.SetFloat("_Intensity",1);
			buttons[old].GetComponent<LevelNameHolder>().Foliage.SetActive(false);
			buttons[targetButton].renderer.material.SetFloat("_Intensity",0);
			buttons[targetButton].GetComponent<LevelNameHolder>().Foliage.SetActive(true);
			bufferTime = bufferAmount;
			rotating = true;
		}
	}

	// Update is called once per frame
	void Update () {
		// While the ring is not turning, the delay counts down to 0. Releasing every input zeroes
		// it at once, so a new press acts immediately and a held one repeats every bufferAmount
		// seconds.
		if(startInput && !rotating){
			if(bufferTime > 0)
				bufferTime -= Time.deltaTime;
			
			if(bufferTime < 0)
				bufferTime = 0;

			if(!Input.GetKey(KeyCode.A) && !Input.GetKey(KeyCode.D) && !leftPressed && !rightPressed && Input.GetAxis("XboxLeftAnalogHorizontal") == 0 && Input.GetAxis("XboxLeftAnalogVertical") == 0)
				bufferTime = 0;

			if(bufferTime == 0)
				handleMenuInput();
		}else{
			// Input is first read one frame after Start, and only once A, D and both arrow buttons
			// are up.
			if(startChecking && !Input.GetKey(KeyCode.A) && !Input.GetKey(KeyCode.D) && !leftPressed && !rightPressed){
				startInput = true;
			}else if(!startChecking){
				startChecking = true;
			}
		}


		if(Input.GetKeyDown(KeyCode.Space)){

			// Saves the following index for next time, but the last planet saves itself: with 4
			// levels, picking 1 saves 2 and picking 3 saves 3.
			int adder = 1;
			if(targetButton >= buttons.Count-1){
				adder = 0;
			}
			
			PlayerPrefs.SetInt(LastLevel,targetButton+adder);
			Application.LoadLevel(buttons[targetButton].GetComponent<LevelNameHolder>().LevelName);
		}

		if(rotating){
			// This is the turn in degrees for this frame, sized so a full gap takes RotateTime. A
			// gap of 90, a RotateTime of 0.5 and 0.02 s frames give 3.6 degrees a frame for 25
			// frames.
			float rotAmount = buttonGap*(Time.deltaTime/RotateTime);

			rotateTimer += rotAmount;

			if(rotateTimer >= buttonGap){
				// Trims the overshoot so that the total turn ends exactly on buttonGap.
				rotAmount -= rotateTimer - buttonGap;
				rotateTimer = 0;
				rotating = false;
			}
	
			if(clockwise){
				menuHolder.transform.Rotate(transform.forward, rotAmount);
			}else{
				menuHolder.transform.Rotate(transform.forward, -rotAmount);
			}
			// A finished turn leaves the selected button at the top, as Start sets it.
			if(!rotating)
				menuHolder.transform.rotation = Quaternion.AngleAxis(buttonGap*targetButton, transform.forward);
		}

		if(!HelpMenu.Paused){
			// A click or touch counts if it falls within half an inch of the screen centre, where
			// Start! is drawn.
			if(Input.GetMouseButtonDown(0) || Input.touchCount > 0){
				float dpi = Screen.dpi;
				if(dpi <= 0)
					dpi = 200;

				float DistanceCheck = 0.5f; // inches
				
				if(Input.GetMouseButtonDown(0)){
					Vector3 middle = new Vector3(Screen.width/2,Screen.height/2,0);
					float dist = (middle - Input.mousePosition).magnitude;
					dist/=dpi;
	
					if(dist <= DistanceCheck){
						int adder = 1;
						if(targetButton >= buttons.Count-1){
							adder = 0;
						}
	
						PlayerPrefs.SetInt(LastLevel,targetButton+adder);
						Application.LoadLevel(buttons[targetButton].GetComponent<LevelNameHolder>().LevelName);
					}
				}else{
					Vector2 middle = new Vector2(Screen.width/2,Screen.height/2);
					// Every current touch is checked, not only new ones.
					foreach(Touch touch in Input.touches){
						float dist = (middle - touch.position).magnitude;
						dist/=dpi;
						if(dist <= DistanceCheck){
							int adder = 1;
							if(targetButton >= buttons.Count-1){
								adder = 0;
							}
		
							PlayerPrefs.SetInt(LastLevel,targetButton+adder);
							Application.LoadLevel(buttons[targetButton].GetComponent<LevelNameHolder>().LevelName);
						}
					}
				}
			}
		}
	}


	void OnDestroy(){
		PlayerPrefs.SetInt(TimeOutMenu.PlayVideo,0);
	}
}
