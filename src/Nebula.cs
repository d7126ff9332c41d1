/*
 * A trigger zone that applies one of five effects, chosen by Type, to colliders whose tag is in
 * InteractionTags. Entering runs InitBehavior once. After that, Update reruns UpdateBehavior while
 * mShouldUpdate is set; Start sets it for the magnet, and InitBehavior sets it for gelatin and
 * vampire zones. mCurrentObjs records the affected objects for the per-frame passes and for exit
 * handling, which restores trails and destroys one-time zones.
 */
using UnityEngine;
using System.Collections.Generic;

public class Nebula : MonoBehaviour {
	public List<string>	InteractionTags	= new List<string>();
	public NebulaType	Type;
	public bool			OneTimeUse;
	
	private List<GameObject>	mCurrentObjs			= new List<GameObject>();
	private bool				mShouldUpdate			= false;
	
	public GameObject Transport_DestinationNebula;
	private float mTrailTime;
    /// <summary>
    /// This field is static, so every Nebula shares one flag, and it is cleared whenever a tracked
    /// object leaves any zone.
    /// </summary>
    private static bool isTransporting = false;
	
	public float SpeedBoost_BoostFactor = 2;
	public float SpeedBoost_MinSpeed = 10;
	
	public float Gelatin_ResistanceFactor = 0.9f;
	
	public float EnergyMagnet_Pull = 700;
	
	public float Vampire_DrainRate = 0.2f;
	public int Vampire_DrainAmount = 1;
	
	private float mTimer;
	
	
	// Use this for initialization
	void Start () {
		switch(Type)
		{
		case NebulaType.EnergyMagnet:
			mShouldUpdate = true;
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(mShouldUpdate)
		{
			UpdateBehavior();
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if(InteractionTags.Contains(collider.tag))
		{
			InitBehavior(collider.gameObject);
		}
	}

	void OnTriggerExit(Collider collider)
	{
		if(mCurrentObjs.Contains(collider.gameObject))
		{
			mCurrentObjs.Remove(collider.gameObject);
			isTransporting = false;
			
			if(Type == NebulaType.Transport)
			{
			TrailRenderer trail = collider.gameObject.GetComponent("TrailRenderer") as TrailRenderer;
			if(trail)
				trail.time = mTrailTime;
			}
		}
		
		if(InteractionTags.Contains(collider.tag) && Type != NebulaType.EnergyMagnet)
		{
			// Non-magnet zones stop their per-frame updates when any tagged collider exits, even
			// if other tracked objects remain inside.
			mShouldUpdate = false;
		}
		
		if(OneTimeUse && InteractionTags.Contains(collider.tag))
		{
			Expire();
		}
	}
	
	void Expire()
	{
		Component.Destroy(this.gameObject);
	}
	
	void InitBehavior(GameObject obj)
	{
		switch(Type)
		{
		case NebulaType.Transport:
			Transport(obj);
			break;
		case NebulaType.SpeedBoost:
			SpeedBoost(obj);
			break;
		case NebulaType.Gelatin:
			mShouldUpdate = true;
			// Energy-tagged objects pass through a gelatin zone undamped and leave per-frame
			// updating off.
			if(obj.tag != "Energy")
				Gelatin(obj);
			else
				mShouldUpdate = false;
			break;
		case NebulaType.EnergyMagnet:
			Gelatin(obj);
			break;
		case NebulaType.Vampire:
			mShouldUpdate = true;
			Vampire(obj);
			break;
		}
	}
	
	void UpdateBehavior()
	{
		// An object destroyed inside the zone sends no exit, so it is dropped here.
		mCurrentObjs.RemoveAll(o => o == null);
		switch(Type)
		{
		case NebulaType.Gelatin:
			for(int i=0; i<mCurrentObjs.Count; i++)
			Gelatin(mCurrentObjs[i]);
			break;
		case NebulaType.EnergyMagnet:
            EnergyMagnet();
            for (int i = 0; i < mCurrentObjs.Count; i++)
                Gelatin(mCurrentObjs[i]);
			break;
		case NebulaType.Vampire:
			for(int i=0; i<mCurrentObjs.Count; i++)
			Vampire(mCurrentObjs[i]);
			break;
		}
	}
	
	
	void Transport(GameObject obj)
	{
		// While the flag is set, entering any Transport zone does nothing, including one placed at
		// the destination.
		if(Transport_DestinationNebula == null || isTransporting)
			return;
        isTransporting = true;

		
		mCurrentObjs.Add(obj);
		
		TrailRenderer trail = obj.GetComponent("TrailRenderer") as TrailRenderer;
		// The trail time is saved and then set to 0 so the trail is cleared for the jump;
		// OnTriggerExit writes the saved value back.
		if(trail)
		{
			mTrailTime = trail.time;
			trail.time = 0;
		}
		
		obj.transform.position = new Vector3(0, Transport_DestinationNebula.transform.position.y, Transport_DestinationNebula.transform.position.z);
	}
	
	void SpeedBoost(GameObject obj)
	{
		if(obj.rigidbody == null)
		{
			return;
		}
		
		Vector3 newVel = obj.rigidbody.velocity;
		newVel *= SpeedBoost_BoostFactor;
		
		// For example, a velocity of 3 with factor 2 becomes 6, which is below the minimum of 10,
		// so it is rescaled to length 10; a zero velocity stays zero after Normalize.
		if(newVel.magnitude < SpeedBoost_MinSpeed)
		{
			newVel.Normalize();
			newVel *= SpeedBoost_MinSpeed;
		}
		
		obj.rigidbody.velocity = newVel;
	}
	
	void Gelatin(GameObject obj)
	{
		if(!mCurrentObjs.Contains(obj))
			mCurrentObjs.Add(obj);
		
		if(obj.rigidbody == null)
		{
			return;
		}
		
		// This runs every frame, so with factor 0.9 a speed of 10 drops below 1 after 22 frames.
		obj.rigidbody.velocity *= Gelatin_ResistanceFactor;
		// Once the object has almost stopped, per-frame damping is switched off for the whole
		// zone; the magnet keeps running.
		if(obj.rigidbody.velocity.magnitude < 1 && Type != NebulaType.EnergyMagnet)
		{
			mShouldUpdate = false;
		}
	}
	
	void EnergyMagnet()
	{
		foreach(Energy energy in SpaceObject.Energies)
		{
			Vector3 vec = transform.position;
			vec -= energy.transform.position;
			
			float planetDist = vec.magnitude;
			
			if(planetDist > 0)
			{
				// The acceleration falls with the square of the distance: with Pull 700 at 100
				// units it is 700/10000*100 = 7, and beyond about 374 units it is under 0.5 and
				// skipped.
				float grav = EnergyMagnet_Pull / (planetDist * planetDist) * 100;
				
				if(grav > 0.5f)
				{
					vec = transform.position;
					vec -= energy.transform.position;
					vec.Normalize();
					vec *= grav;
					
					if(energy.rigidbody)
						energy.rigidbody.AddForce(vec, ForceMode.Acceleration);
				}
			}
		}
	}
	
	
	void Vampire(GameObject obj)
	{
		if(!mCurrentObjs.Contains(obj))
			mCurrentObjs.Add(obj);
		
		EnergyCollector EC = obj.GetComponent("EnergyCollector") as EnergyCollector;
		
		// mTimer is one timer for the whole zone and only advances while Vampire runs, so all
		// objects inside share a single drain every Vampire_DrainRate seconds.
		if(EC && mTimer >= Vampire_DrainRate)
		{
			mTimer = 0;
			EC.GetEnergy(-Vampire_DrainAmount);
		}
		
		mTimer += Time.deltaTime;
	}
}
