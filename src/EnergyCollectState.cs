/*
 * Chases loose energy pickups. Each update it pulls nearby energies toward the unit. It switches
 * to bounty seeking if any far-enough planet offers enough surface energy. Otherwise it targets
 * the nearest energy within mMaxDetect, or goes to planet seeking if there is none. It then pushes
 * toward that target, and switches to obstacle avoidance when a probe ray hits something not
 * tagged Energy. The target is kept across updates and cleared on exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnergyCollectState : StateMachineState
{
	GameObject mTarget;
	
	public float mMoveSpeed = 6f;
	// the 'magic' energy number
	public float mEnergyGravity = 100;
	public float mMaxDetect = 200;
	public float mTestRadius = 25;

	public int mMinimumBounty = 10;
	public float mBountyIgnore = 35;
	
	/// <summary>
	/// Every field is overwritten here, so after init this signature's defaults (maxDetect 50,
	/// moveSpeed 0.3) replace the field initializers.
	/// </summary>
	public virtual void init(int stateID, float moveSpeed = 0.3f, float energyGravity = 100, float maxDetect = 50, float testRadius = 25, int minimumBounty = 10, int bountyIgnore = 35)
	{
		mStateID = stateID;
		mMoveSpeed = moveSpeed;
		mEnergyGravity = energyGravity;
		mMaxDetect = maxDetect;
		mTestRadius = testRadius;
		mMinimumBounty = minimumBounty;
		mBountyIgnore = bountyIgnore;
		mType = StateType.ENERGY_COLLECT;
	}

	
	public override void onEntrance (GameObject unit)
	{
		if(mTarget == null)
		{
			float Shortest = mMaxDetect;
			float newDist;
			
			foreach(Energy p in SpaceObject.Energies)
			{	
				newDist = Vector3.Distance(unit.transform.position,p.gameObject.transform.position);
				if(newDist <= Shortest)
				{
					mTarget = p.gameObject;
					Shortest = newDist;
				}
			}
		}
	}
	
	public override void onExit()
	{	
		mTarget = null;
	}
	
	public override StateMachineTransition updateState(GameObject unit)
	{
		bool LocalSpot = false;
		float Shortest = mMaxDetect;
		float newDist, force, magnitude;
		Vector3 forceVec;
		
		foreach(Energy p in SpaceObject.Energies) {	
			Vector3 old = p.gameObject.transform.position - unit.transform.position;
			magnitude = old.magnitude;
			// Inverse-square pull: with mEnergyGravity 100 the force is 10000/d². An energy 100
			// units away gets 1, and anything beyond about 141 units falls under the 0.5 cutoff.
			force = 100 * (mEnergyGravity / (magnitude*magnitude));
			if(force > 0.5f) {
				// Points from the energy to the unit, so the impulse draws the energy in.
				forceVec = unit.transform.position;
				forceVec -= p.gameObject.transform.position;
				forceVec.Normalize();
				forceVec *= force;
				if(p.rigidbody)
					p.rigidbody.AddForce(forceVec,ForceMode.Impulse);
			}
		}
		
		foreach(Planet2D planet in SpaceObject.Planets) {
			// Any qualifying planet takes priority over local energy, but planets within
			// mBountyIgnore are skipped; for example, one 20 units away is ignored with the
			// default of 35.
			if(planet.getGenerator() != null && planet.getGenerator().getSurfaceEnergy() >= mMinimumBounty && 
			   Vector3.Distance(unit.transform.position,planet.transform.position) > mBountyIgnore) {
				foreach(KeyValuePair<TransitionType, StateMachineTransition> istransition in mTransitions) {
					if(istransition.Key == TransitionType.BOUNTY_SEEK_TRANSITION) {
						return istransition.Value;
					}
				}
			}
		}
		
		foreach(Energy p in SpaceObject.Energies)
		{	
			newDist = Vector3.Distance(unit.transform.position,p.gameObject.transform.position);
			if(newDist <= Shortest)
			{
				mTarget = p.gameObject;
				Shortest = newDist;
				LocalSpot = true;
			}
		}
		
		// No energy within mMaxDetect switches back to planet seek.
		if(!LocalSpot)
		{
			foreach(KeyValuePair<TransitionType, StateMachineTransition> istransition in mTransitions)
			{
				if(istransition.Key == TransitionType.PLANET_SEEK_TRANSITION)
				{
					return istransition.Value;
				}
			}
		}
		

		if(mTarget != null)
		{
		
			Vector3 movementDirection = mTarget.transform.position - unit.transform.position;
			movementDirection.Normalize();
			movementDirection *= mMoveSpeed;
			unit.rigidbody.AddForce(movementDirection,ForceMode.VelocityChange);
			
			Vector3 fwd = mTarget.transform.position - unit.transform.position;
			fwd.Normalize();
			// The probe stops at the target or at mTestRadius, whichever is nearer. A target 10
			// away gives a 10-unit ray, so only obstacles in front of it count.
			if(Shortest < mTestRadius) {
				fwd *= Shortest;
			}
			else {
				fwd *= mTestRadius;
			}
			Debug.DrawRay(unit.transform.position,fwd, Color.cyan);
			RaycastHit hit;
			if(Physics.Raycast(unit.transform.position,fwd,out hit,fwd.magnitude)) {
				if(hit.collider.gameObject.tag != "Energy") {
					foreach(KeyValuePair<TransitionType, StateMachineTransition> istransition in mTransitions) {
						if(istransition.Key == TransitionType.OBSTACLE_AVOID_TRANSITION) {
							return istransition.Value;
						}
					}
				}
			}
			
		}
		faceMovement(unit);
		
		return null;
	}
}
