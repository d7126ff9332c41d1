/*
 * Caps the rigidbody's speed at MaxVelocity while keeping its direction, and keeps the object
 * listed in SpaceObject.Enemies until it is destroyed.
 */
using UnityEngine;

public class HunterHelper : MonoBehaviour {
	public float MaxVelocity = 15;
	
	// Update is called once per frame
	void Update () {
		if(rigidbody.velocity.magnitude > MaxVelocity){
			Vector3 dir = rigidbody.velocity;
			dir.Normalize();
			dir *= MaxVelocity;

			rigidbody.velocity = dir;
		}
	}

	void Awake(){
		SpaceObject.Enemies.Add(gameObject);
	}

	void OnDestroy(){
		SpaceObject.Enemies.Remove(gameObject);
	}
}
