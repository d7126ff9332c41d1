/*
 * Steers a unit toward a planet whose generator holds at least mMinimumBounty surface energy. It
 * re-chooses the target every update. It returns the energy-chase transition when there is no
 * target, when the target drops below the minimum, or when the unit comes within mArriveDistance.
 * onEntrance makes the first pick and onExit clears it. Motion is a velocity change of mMoveSpeed
 * toward the target on each update.
 */
using UnityEngine;
using System.Collections.Generic;

public class BountySeekState : StateMachineState {
	
	GameObject mTarget;
	
	public float mMoveSpeed = 0.4f;
	public float mArriveDistance = 35.0f;
	public int mMinimumBounty = 10;
		
	public virtual void init(int stateID, int minBounty = 10, float moveSpeed = 0.4f, float arriveDistance = 35) {
		mStateID = stateID;
		mMoveSpeed = moveSpeed;
		mArriveDistance = arriveDistance;
		mMinimumBounty = minBounty;
		mType = StateType.BOUNTY_SEEK;
	}

	public override void onEntrance(GameObject unit) {
		GameObject newtarget = null;
		int BestPlanetBounty = mMinimumBounty;
		float ShortestDist = Mathf.Infinity;
		
		foreach(Planet2D planet in SpaceObject.Planets) {
			float Dist = ( Vector3.Distance(unit.transform.position,planet.transform.position));			
			int bounty = 0;
			if(planet.getGenerator() != null)
				bounty = planet.getGenerator().getSurfaceEnergy();
			
			// A planet replaces the current pick only if its bounty is at least as high and its
			// distance at least as short, so the result depends on list order. With A (bounty 20,
			// 50 away) listed before B (30, 80 away), A wins; with B first, B wins and A fails the
			// bounty test. Planets without a generator score 0.
			if(bounty >= BestPlanetBounty && Dist <= ShortestDist) {
				RaycastHit hit;
				Vector3 fwd = (planet.transform.position-unit.transform.position);
				// Only colliders on layer 15 are tested. The planet counts as reachable only if it
				// is the first such collider on the straight line to it.
				int mask = 1<<15;
				if(Physics.Raycast(unit.transform.position,fwd,out hit,fwd.magnitude,mask)){
					if(hit.collider.gameObject == planet.gameObject){
						newtarget = planet.gameObject;
						BestPlanetBounty = bounty;
						ShortestDist = Dist;
					}
				}
			}
		}
		
		mTarget = newtarget;
	}
	
	public override void onExit() {
		mTarget = null;
	}
	
	public override StateMachineTransition updateState(GameObject unit) {
		
		if(mTarget == null) {
			
			foreach(KeyValuePair<TransitionType, StateMachineTransition> istransition in mTransitions)
			{
				if(istransition.Key == TransitionType.ENERGY_CHASE_TRANSITION)
				{
					return istransition.Value;
				}
			}
		}

		if(mTarget.GetComponent<EnergyGenerator>().getSurfaceEnergy() < mMinimumBounty) {
			
			foreach(KeyValuePair<TransitionType, StateMachineTransition> istransition in mTransitions)
			{
				if(istransition.Key == TransitionType.ENERGY_CHASE_TRANSITION)
				{
					return istransition.Value;
				}
			}
		}
		GameObject newtarget = mTarget;
		// Seeding the search with the current target's bounty and distance means another planet
		// must match or beat it on both to take over.
		int BestPlanetBounty = mTarget.GetComponent<EnergyGenerator>().getSurfaceEnergy();
		float ShortestDist =Vector3.Distance(unit.transform.position,mTarget.transform.position);	
		
		foreach(Planet2D planet in SpaceObject.Planets) {
			float Dist = ( Vector3.Distance(unit.transform.position,planet.transform.position));
			int bounty = 0;
			if(planet.getGenerator() != null)
				bounty = planet.getGenerator().getSurfaceEnergy();
			
			if(bounty >= BestPlanetBounty && Dist <= ShortestDist) {
				RaycastHit hit;
				Vector3 fwd = (planet.transform.position-unit.transform.position);
				int mask = 1<<15;
				if(Physics.Raycast(unit.transform.position,fwd,out hit,fwd.magnitude,mask)){
					if(hit.collider.gameObject == planet.gameObject){
						newtarget = planet.gameObject;
						BestPlanetBounty = bounty;
						ShortestDist = Dist;
						
					}
				}
			}
		}
		
		mTarget = newtarget;
		

		Vector3 movementDirection = mTarget.transform.position - unit.transform.position;
		movementDirection.Normalize();
		movementDirection *= mMoveSpeed;
		unit.rigidbody.AddForce(movementDirection, ForceMode.VelocityChange);
		float dist = Vector3.Distance(mTarget.transform.position,unit.transform.position);
		movementDirection.Normalize();
		movementDirection *= dist;
		Debug.DrawRay(unit.transform.position,movementDirection, Color.green);
		faceMovement(unit);
		
		if(Vector3.Distance(mTarget.transform.position, unit.transform.position) <= mArriveDistance) {
			foreach(KeyValuePair<TransitionType, StateMachineTransition> istransition in mTransitions) {
				if(istransition.Key == TransitionType.ENERGY_CHASE_TRANSITION) {
					return istransition.Value;
				}
			}
		}
		return null;
	}
}
