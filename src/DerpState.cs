using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds a unit still and spins it about its x axis while any enemy is within Range. Once none is,
/// it returns to the control state named by ReturnTo.
/// </summary>
public class DerpState : StateMachineState
{
	/// <summary>
	/// The AI states set this before entering; only PLAYER_CONTROL and AI_PLAYER lead back out.
	/// </summary>
	public static StateType ReturnTo = StateType.AI_PLAYER;
	
	public static float Range = 20f;
		
	private float mRotSpeed = 10f;
	
	public override void init (int stateID)
	{
		mStateID = stateID;
		mType = StateType.DERP_AROUND;
	}
	
	public override void onEntrance (GameObject unit = null )
	{
	}
	
	public override void onExit ()
	{
	}
	
	public override StateMachineTransition updateState (GameObject unit)
	{
		// 10 degrees per update, not scaled by Time.deltaTime.
		unit.transform.Rotate(mRotSpeed,0,0);
		unit.rigidbody.velocity = Vector3.zero;
	    bool leave = true;
	    foreach(GameObject enemy in SpaceObject.Enemies)
		{	
			Vector3 dir = unit.transform.position - enemy.transform.position;
			if(Mathf.Abs(dir.magnitude) < Range)
			{
				leave = false;
			}
		}
		
		
		if(leave)
		{
			foreach(KeyValuePair<TransitionType, StateMachineTransition> istransition in mTransitions)
			{
				// && binds tighter than ||, so each transition is paired with its own ReturnTo
				// value.
				if(istransition.Key == TransitionType.PLAYER_CONTROL_TRANSITION && ReturnTo == StateType.PLAYER_CONTROL 
				|| istransition.Key == TransitionType.AI_CONTROL_TRANSITION && ReturnTo == StateType.AI_PLAYER)
				{
					return istransition.Value;
				}
			}
		}

		return null;
	}
}
