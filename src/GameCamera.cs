/*
 * Camera that either rides on the player at FirstPersonPos or sits at one of the positions
 * registered through AddPos, looking at the object named Player. FixedUpdate reads the keys:
 * arrows rotate, Keypad0 and Return step through positions in third person, B toggles the mode and
 * right Shift zeroes the local rotation. AddPos depends on Start having created the position list.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameCamera : MonoBehaviour {
	
	private List<Vector3> CameraPositions;
	public GameObject Player;
	public float RotSpeed = 2;
	public bool firstPerson = true;
	private int currentIndex;
	public Vector3 FirstPersonPos = new Vector3(0,1.03f,0.29f);
	private bool switch01Pressed;
	private bool switch02Pressed;

	//Perspective Switch Section
	private bool perspectiveSwitchPressed;
	
	// Use this for initialization
	void Start () {
		if(Player != null && firstPerson){
			transform.parent = Player.transform;
			transform.localPosition = FirstPersonPos;
		}

		CameraPositions = new List<Vector3>();
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		float x = 0, y = 0;

		if(!firstPerson){
			//Check position switch buttons
			if(Input.GetKey(KeyCode.Keypad0)){
				switch01Pressed = true;
			}else if(switch01Pressed){
				// The step fires on the first fixed step after the key is released, so it happens
				// once per press.
				switch01Pressed = false;
				switchPos(-1);
			}
			
			if(Input.GetKey(KeyCode.Return)){
				switch02Pressed = true;
			}else if(switch02Pressed){
				switch02Pressed = false;
				switchPos(1);
			}

			//Sideways movement
			if(Input.GetKey (KeyCode.LeftArrow)){
				x--;
			}else if(Input.GetKey (KeyCode.RightArrow)){
				x++;
			}
			x *= RotSpeed;
			transform.Rotate(new Vector3(0,x,0),Space.World);
		}

		//Up and down camera rotation
		if(Input.GetKey (KeyCode.UpArrow)){
			y--;
		}else if(Input.GetKey (KeyCode.DownArrow)){
			y++;
		}
		// Pitch works in both modes, about the camera's own x axis. Yaw above applies only in
		// third person.
		y *= RotSpeed;
		transform.Rotate(new Vector3(y,0,0),Space.Self);
		
		//Force reset
		if(Input.GetKey(KeyCode.RightShift)){
			transform.localEulerAngles = new Vector3(0,0,0);
		}

		//Perspective switching
		if(Input.GetKey(KeyCode.B)){
			if(!perspectiveSwitchPressed){
				perspectiveSwitchPressed = true;

				firstPerson = !firstPerson;
				
				if(firstPerson){
					transform.parent = Player.transform;
					transform.localPosition = FirstPersonPos;
					transform.localEulerAngles = new Vector3(0,0,0);
				}else{
					transform.parent = null;
					// Stepping by Count-1 wraps to the previous position: with 3 positions and
					// index 0, the index becomes 2.
					switchPos(CameraPositions.Count -1);
				}
			}
		}else{
			if(perspectiveSwitchPressed){
				perspectiveSwitchPressed = false;
			}
		}
	}

	private void switchPos(int dir){
		currentIndex+= dir;
		// A single wrap covers steps from -1 to Count-1. For example, with 4 positions, index 3
		// plus 1 gives 0.
		if(currentIndex >= CameraPositions.Count){
			currentIndex -= CameraPositions.Count;
		}else if(currentIndex < 0){
			currentIndex = CameraPositions.Count -1;
		}

		transform.position = CameraPositions[currentIndex];
		// This looks at the object found by the name Player, not at the Player field.
		transform.LookAt(GameObject.Find("Player").transform.position);

	}

	public void AddPos(Vector3 pos){
		CameraPositions.Add(pos);
		if(!firstPerson){
			switchPos(1);
		}
	}
}
