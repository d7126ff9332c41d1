/*
 * Pulls its Player toward the planet each physics step with an acceleration that falls with the
 * square of the distance, and tells the player's script which planet is pulling.
 */
using UnityEngine;

public class Planet : MonoBehaviour {
	public GameObject Player;
	private Rigidbody player;
	private SpacePlayer playerScript;
	
	public float ActiveGravity;
	public bool GravityFromSurface = false;
	public float Gravity = 10;
	
	// Use this for initialization
	void Start () {
		if(this.Player != null)
		{
			player = this.Player.GetComponent("Rigidbody") as Rigidbody;
			playerScript = this.Player.GetComponent("SpacePlayer") as SpacePlayer;
		}
	
	}
	
	void FixedUpdate ()
	{
		if(this.Player != null)
			applyGravity();
	}
	
	void applyGravity()
	{
		float dist = (this.Player.transform.position - transform.position).magnitude;
		
		// Gravity 10 at distance 20 gives 100*10/400 = 2.5; a pull weaker than 0.5 is applied only
		// by the player's closest planet.
		ActiveGravity = 100 * Mathf.Abs(Gravity / (dist * dist));
		if(ActiveGravity > 0.5f || this == playerScript.closestPlanet)
		{
			Vector3 vGrav = transform.position;
			vGrav -= this.Player.transform.position;
			vGrav.Normalize();
			vGrav *= ActiveGravity;
			player.AddForce(vGrav, ForceMode.Acceleration);
			playerScript.SetGravityUpdate(this);
		}
	}	
}
