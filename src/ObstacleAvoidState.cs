using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Steers a unit around obstacles while it chases energy. First it checks the line to the nearest
/// energy, and goes back to energy chasing unless a Planet blocks that line. Otherwise it casts
/// three rays of length mRadius. On a hit that is not Energy, it pushes toward a point mRadius out
/// along the hit surface's normal and saves that push in lastDir, which it repeats on updates with
/// no hit.
/// </summary>
public class ObstacleAvoidState : StateMachineState
{

	float mRadius = 25;
	float mCheckAngle = 20;
	float mMoveSpeed = 0.1f;
	Vector3 lastDir = Vector3.zero;

	
	public virtual void init(int stateID, float radius = 25, float checkAngle = 20, float moveSpeed = 0.1f)
	{
		mStateID = stateID;
		mRadius = radius;
		mCheckAngle = checkAngle;
		mMoveSpeed = moveSpeed;
		
		mType = StateType.OBSTACLE_AVOID;
	}

	public override void onEntrance (GameObject unit)
	{
		
	}
	
	public override void onExit()
	{
		lastDir = Vector3.zero;
	}
	
	public override StateMachineTransition updateState(GameObject unit)
	{
		float Shortest = Mathf.Infinity;
		float newDist;
		GameObject closest = null;
		// Unlike EnergyCollectState, this search has no distance limit.
		foreach(Energy p in SpaceObject.Energies)
		{	
			newDist = Vector3.Distance(unit.transform.position,p.gameObject.transform.position);
			if(newDist <= Shortest)
			{
				Shortest = newDist;
				closest = p.gameObject;
			}
		}
		if(closest) {
			Vector3 fwd = closest.transform.position - unit.transform.position;
			fwd.Normalize();
			
			if(Shortest < mRadius) {
				fwd *= Shortest;
			}
			else {
				fwd *= mRadius;
			}
			
			Debug.DrawRay(unit.transform.position,fwd, Color.white);
			
			RaycastHit hit;
			if(Physics.Raycast(unit.transform.position,fwd,out hit,fwd.magnitude)) {
				// A non-Planet hit and no hit both lead back to energy chasing; only a Planet in
				// the way keeps the unit here.
				if(hit.collider.gameObject.tag != "Planet") {
					foreach(KeyValuePair<TransitionType, StateMachineTransition> istransition in mTransitions)
					{
						if(istransition.Key == TransitionType.ENERGY_CHASE_TRANSITION)
						{
						return istransition.Value;
						}
					}
				}
			}
			else {
				// return back to energy collect if no obstacles
				foreach(KeyValuePair<TransitionType, StateMachineTransition> istransition in mTransitions)
				{
					if(istransition.Key == TransitionType.ENERGY_CHASE_TRANSITION)
					{
						return istransition.Value;
					}
				}
			}
		}
		
		faceMovement(unit);
		
		RaycastHit frontHit;
		
		Vector3 forward = unit.transform. TransformDirection(Vector3.forward);
		Vector3 NormVec = forward;
		
		NormVec.Normalize();
		NormVec *= mRadius;
		
		float degUpRad = mCheckAngle* Mathf.Deg2Rad;
		float degDownRad = -mCheckAngle* Mathf.Deg2Rad; 
		
		// Rotates forward about the x axis by ±mCheckAngle and drops its x part: forward (0,0,1)
		// at 20° gives (0, 0.342, 0.940) and (0, -0.342, 0.940).
		Vector3 upRight = new Vector3(0,(forward.z*Mathf.Sin(degUpRad) + forward.y*Mathf.Cos(degUpRad)),(forward.z*Mathf.Cos(degUpRad)-forward.y*Mathf.Sin(degUpRad)));
		Vector3 downRight = new Vector3(0, (forward.z*Mathf.Sin(degDownRad) + forward.y*Mathf.Cos(degDownRad)),(forward.z*Mathf.Cos(degDownRad)-forward.y*Mathf.Sin(degDownRad)));
		
		Vector3 UpV = upRight;
		Vector3 DownV = downRight;
		
		UpV.Normalize();
		DownV.Normalize();

		UpV *= mRadius;
		DownV *= mRadius;
		
		Debug.DrawRay(unit.transform.position,NormVec, Color.red);
		Debug.DrawRay(unit.transform.position,UpV, Color.red);
		Debug.DrawRay(unit.transform.position,DownV, Color.red);
	
		// The || stops at the first ray that hits, so frontHit describes that ray's hit.
		if(Physics.Raycast(unit.transform.position,forward,out frontHit,mRadius) 
		|| Physics.Raycast(unit.transform.position, upRight,out frontHit,mRadius) 
		|| Physics.Raycast(unit.transform.position, downRight, out frontHit, mRadius))
		{
			if(frontHit.collider.gameObject.tag != "Energy")
			{
				Vector3 endP  = frontHit.point + frontHit.normal*(mRadius); 
				Vector3 movementDirection = endP - unit.transform.position;
				movementDirection.Normalize();
				movementDirection *= mMoveSpeed;
				unit.rigidbody.AddForce(movementDirection,ForceMode.VelocityChange);
				lastDir = movementDirection;
				return null;
			}
		}
		// No obstacle ahead, so repeat the last avoidance push. It is zero after onExit until a
		// hit sets it.
		unit.rigidbody.AddForce(lastDir,ForceMode.VelocityChange);
		
		return null;
	}
}
