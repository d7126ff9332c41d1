/*
 * Keeps a helper bot on an ellipse in the world x = 0 plane, slides it round toward the player's
 * bearing, and throws the player toward their closest planet on contact. World z and y are mapped
 * to ellipse coordinates by subtracting SystemCenter and dividing by SystemSize, so the ellipse
 * has semi-axes SystemSize. Start places the bot at the player's angle, and Update moves it by at
 * most Speed degrees per second.
 */
using UnityEngine;

public class HelperBot : MonoBehaviour {
	public float Speed = 15;
	public Vector2 SystemSize = Vector2.one;
	public Vector2 SystemCenter = Vector2.zero;
	public float ThrowStrength = 30;

	// Use this for initialization
	void Start () {
		Vector2 PlayerSys = new Vector2((SpaceObject.Player.transform.position.z - SystemCenter.x)/SystemSize.x, (SpaceObject.Player.transform.position.y - SystemCenter.y)/SystemSize.y);

		// Only the angle is kept, so the bot starts on the ellipse at the player's bearing; a
		// negative x adds 180, as in Update.
		float angle = Mathf.Atan(PlayerSys.y/PlayerSys.x)*180/Mathf.PI;
		if(PlayerSys.x < 0){
			angle += 180;
		}

		PlayerSys.x = Mathf.Cos(angle*Mathf.PI/180);
		PlayerSys.x *= SystemSize.x;
		PlayerSys.x += SystemCenter.x;

		PlayerSys.y = Mathf.Sin(angle*Mathf.PI/180);
		PlayerSys.y *= SystemSize.y;
		PlayerSys.y += SystemCenter.y;

		transform.position = new Vector3(0,PlayerSys.y,PlayerSys.x);
	}
	
	// Update is called once per frame
	void Update () {
		if(SpaceObject.Player != null){
			Vector2 PlayerSys = new Vector2((SpaceObject.Player.transform.position.z - SystemCenter.x)/SystemSize.x, (SpaceObject.Player.transform.position.y - SystemCenter.y)/SystemSize.y);
			Vector2 curSys = new Vector2((transform.position.z - SystemCenter.x)/SystemSize.x, (transform.position.y - SystemCenter.y)/SystemSize.y);
			
			// Atan yields -90 to 90 degrees, and the 180 added for a negative x makes the full
			// range -90 to 270.
			float angleP = Mathf.Atan(PlayerSys.y/PlayerSys.x)*180/Mathf.PI;
			float curAngle = Mathf.Atan(curSys.y/curSys.x)*180/Mathf.PI;

			if(PlayerSys.x < 0){
				angleP += 180;
			}

			if(curSys.x < 0){
				curAngle += 180;
			}

			// When the bot already sits at the player's angle, it is neither moved nor turned.
			if(curAngle == angleP)
				return;

			// Chooses the shorter way round the circle: for example 260 against 0 becomes -100,
			// and 0 against 260 becomes 360.
			if(Mathf.Abs(curAngle-360-angleP) < Mathf.Abs(curAngle-angleP)){
				curAngle -= 360;
			}else if(Mathf.Abs(curAngle+360-angleP) < Mathf.Abs(curAngle-angleP)){
				curAngle += 360;
			}

			curAngle += 90;
			angleP += 90;

			if(curAngle > angleP){
				// At the default 15 degrees per second and 60 frames per second this is 0.25
				// degrees a frame. The clamp stops the bot from passing the player's angle.
				curAngle -= Speed*Time.deltaTime;
				if(curAngle < angleP){
					curAngle = angleP;
				}
			}else if(curAngle < angleP){
				curAngle += Speed*Time.deltaTime;
				if(curAngle > angleP){
					curAngle = angleP;
				}
			}

			curAngle -= 90;
			angleP -= 90;

			curSys.x = Mathf.Cos(curAngle*Mathf.PI/180);
			curSys.x *= SystemSize.x;
			curSys.x += SystemCenter.x;

			curSys.y = Mathf.Sin(curAngle*Mathf.PI/180);
			curSys.y *= SystemSize.y;
			curSys.y += SystemCenter.y;

			transform.position = new Vector3(0,curSys.y,curSys.x);

			Quaternion rot;
			// The bot faces outward from the centre, and the up hint flips when the bot crosses
			// the centre's height.
			var rotLook = transform.position - new Vector3(0,SystemCenter.y,SystemCenter.x);
			if(transform.position.y >= SystemCenter.y){
				rot = Quaternion.LookRotation(rotLook,-Vector3.forward);
			}else{
				rot = Quaternion.LookRotation(rotLook,Vector3.forward);
			}

			transform.rotation = rot;
		}
	}

	void OnCollisionEnter(Collision collision) {
		if(collision.gameObject == SpaceObject.Player && SpaceObject.Player.rigidbody){
			// Clearing the velocity makes the throw start from rest. OnCollisionStay keeps pushing
			// for as long as contact lasts.
			SpaceObject.Player.rigidbody.velocity = Vector3.zero;
			// The push is aimed from the bot, not from the player, toward
			// SpacePlayer2D.closestPlanet.
			Vector3 dir = SpaceObject.Player.GetComponent<SpacePlayer2D>().closestPlanet.transform.position - transform.position;
			dir.Normalize();
			SpaceObject.Player.rigidbody.AddForce(dir*ThrowStrength);
		}
	}

	void OnCollisionStay(Collision collision) {
		if(collision.gameObject == SpaceObject.Player && SpaceObject.Player.rigidbody){
			Vector3 dir = SpaceObject.Player.GetComponent<SpacePlayer2D>().closestPlanet.transform.position - transform.position;
			dir.Normalize();
			SpaceObject.Player.rigidbody.AddForce(dir*ThrowStrength);
		}
	}
}
