using UnityEngine;

/// <summary>
/// Collectible fragment; while the player's trigger overlaps it and its mesh is off-screen, an
/// indicator is drawn at the screen edge along the player-to-fragment line.
/// </summary>
public class StarPiece : MonoBehaviour {
	public GameObject ParentSun;
	private Star mSunScript;
	public AudioClip collectingNoise;
	public Texture2D ShineGUI;
	private Vector2 pos = new Vector2(0, 0);
	private Vector2 dim = new Vector2(0, 0);
	private bool shouldDraw = false;

	void Start () {
		// Indicator is a square one ninth of the screen height, e.g. 1080 px gives 120 px; integer
		// division drops any remainder.
		dim = new Vector2(Screen.height/9, Screen.height/9);
		if(ParentSun) {
			mSunScript = ParentSun.gameObject.GetComponent("Star") as Star;	
		}
	}
	
	void OnCollisionEnter(Collision collider) {
		if(collider.gameObject.tag == "Player") {
			// The sound plays from its own object, which outlives this one.
			AudioSource.PlayClipAtPoint(collectingNoise, transform.position);
			if(mSunScript) {
				mSunScript.AddStarPiece(1);
			}
			Destroy(gameObject);
		}
	}
	
	void OnTriggerStay(Collider collider){


		Transform visibility = transform.GetChild(0); //mesh has to be the 1st child

		// Any visible renderer counts, so while the mesh is in view the marker is hidden and no
		// position is computed.
		if(visibility.renderer.isVisible) { //only draw it if its not onscreen
			shouldDraw = false;
			return;
		}
		if(collider.gameObject.tag == "Player"){
			Vector3 Obj = SpaceCamera2D.Cam.WorldToScreenPoint(transform.position);
			Obj.y = Screen.height - Obj.y; //inverse y coordinates for gui drawing
			Vector3 Player = SpaceCamera2D.Cam.WorldToScreenPoint(collider.transform.position);
			Player.y = Screen.height - Player.y;
			// Same screen x gives an undefined slope, so the marker is pinned to the top or bottom
			// edge at the player's x instead.
			if(Player.x-Obj.x == 0){ //handles slopes with 0 and infinity
				pos.x = Player.x;
				if(Player.y > Obj.y){
					pos.y = 0.0f;
				}else{
					pos.y = Screen.height;
				}
			}else{
				float slope = (Player.y-Obj.y)/(Player.x-Obj.x);
				if(slope == 0.0f){
					pos.y = Player.y;
					if(Player.x<Obj.x){
						pos.x = Screen.width;
					}else{
						pos.x = 0.0f;
					}
		
				}else{
					Vector2 trans = new Vector2(0.0f,0.0f);
					// Screen-space fraction; inside 0..1 becomes 0, beyond 1 keeps only the
					// overshoot, below 0 stays negative, so the larger magnitude picks the edge
					// crossed.
					trans.x = Obj.x/Screen.width;
					if(trans.x > 0.0f && trans.x < 1.0f){
						trans.x = 0.0f;
					}
					if(trans.x > 1.0f){
						trans.x -= 1;
					}
					trans.y = Obj.y/Screen.height;
					if(trans.y > 0.0f && trans.y < 1.0f){
						trans.y = 0.0f;
					}
					if(trans.y > 1.0f){
						trans.y -= 1;
					}
					
					
					// Line through the fragment with the player-to-fragment slope, y = slope*x +
					// yintercept, solved for the chosen edge.
					float yintercept = Obj.y - Obj.x*slope; //equation for line
					if(Mathf.Abs(trans.y)>Mathf.Abs(trans.x)){ //checks what side of the screen the point intersects
						if(trans.y<0.0f){
							pos = new Vector3(0.0f,0.0f,0.0f);
						}else{
							pos = new Vector3(0.0f,Screen.height,0.0f);	
						}
						// Slope is nonzero here, so dividing by it is defined.
						pos.x = (pos.y - yintercept)/slope;
					}else{
						if(trans.x<0.0f){
							pos = new Vector3(0.0f,0.0f,0.0f);
						}else{
							pos = new Vector3(Screen.width,0.0f,0.0f);
						}
						
			        	pos.y = slope*pos.x + yintercept;
					}
				}
			}
			
			shouldDraw = true;
			
			
		}
	}
	void OnTriggerExit(Collider collider){
		if(collider.gameObject.tag == "Player"){ //close arrow when off screen
			shouldDraw = false;	
		}	
	}
	void OnGUI(){ //draw the indicator arrow
		if(shouldDraw){ //position it around the center right before the boundary
			GUI.DrawTexture(new Rect (pos.x-(dim.x/2.0f),pos.y-(dim.y/2.0f), dim.x, dim.y),ShineGUI);
		}
	}
}
