/*
 * Bounces tagged objects that collide with it when Type is Rebound; other types do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class Obstacle : SpaceObject {
	
	public ObstacleType Type = ObstacleType.None;
	public List<string>	InteractionTags	= new List<string>();
	public float ReboundForce=100;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if(InteractionTags.Contains(collision.gameObject.tag))
		{
			switch(Type)
			{
			case ObstacleType.Rebound:
				Rebound(collision.gameObject);
				break;
			}
		}
		
	}
	
	void Rebound(GameObject obj)
	{
		if(obj.rigidbody == null)
		{
			return;
		}
		print("rebound");
		Vector3 vec = obj.rigidbody.velocity;
		// The force opposes the velocity, scaled by ReboundForce: a velocity of (0, 2, 0) with 100
		// adds (0, -200, 0) in the default force mode.
		vec *= -ReboundForce;
		obj.rigidbody.AddForce(vec);
	}
}
