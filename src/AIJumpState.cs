/*
 * Runs an automated jump for a unit's state machine. On entry it sets the jump speed from the
 * distance AIPlayerState last measured and starts the jump. Each update then checks, in order, for
 * nearby enemies (the derp transition, with AI_PLAYER recorded as the return state), for landing
 * (AI control), and for the T key or XboxY button (player control).
 */
using UnityEngine;
using System.Collections.Generic;

public class AIJumpState : PlayerControlState 
{
	private bool mCheck = false;
	private float mJumpFactor = 0.9f;
	
	public static float JumpDistance = 1f;
	public override void init (int stateID)
	{
		mStateID = stateID;
		mType = StateType.AI_JUMP;
	}
	
	public override void onEntrance (GameObject unit = null)
	{
		if(!unit)
			return;
		
		mUnit = unit;
		mIndicator = (OnPlanetIndicator)(mUnit.GetComponent("OnPlanetIndicator")); 
		isJumping = false;
		// Speed is 90% of the measured distance: a 50-unit ray hit gives 45.
		JumpSpeed = JumpDistance * mJumpFactor;
		Jump();
		// Cleared after Jump(), so the first update that finds the unit on the surface only arms
		// mCheck. A later update that is also on the surface takes the AI control transition.
		mCheck = false;
	}
	
	public override void onExit ()
	{
	}
	
	public override StateMachineTransition updateState (GameObject unit)
	{
		if(!mUnit)
		{
			mUnit = unit;
			if(!mUnit)
				return null;
		}
		
		if(!mIndicator)
		{
			mIndicator = (OnPlanetIndicator)(unit.GetComponent("OnPlanetIndicator")); 
			if(!mIndicator)
				return null;
		}
		if(mTurned)
		{
			((StateMachine)(mUnit.GetComponent("StateMachine"))).GUIState.transform.localEulerAngles = new Vector3(0,180,0) ;
		}
		
	    foreach(GameObject enemy in SpaceObject.Enemies)
		{
			Vector3 dir = unit.transform.position - enemy.transform.position;
			if(Mathf.Abs(dir.magnitude) < DerpState.Range)
			{
				DerpState.ReturnTo = StateType.AI_PLAYER;
				foreach(KeyValuePair<TransitionType, StateMachineTransition> istransition in mTransitions)
				{
					if(istransition.Key == TransitionType.DERP_TRANSITION)
					{
						
						return istransition.Value;
					}
				}
				break;
			}
		}
		
		faceMovement(mUnit);
		
		if(mIndicator.OnPlanetSurface())
		{
			if(mCheck)
			{
				foreach(KeyValuePair<TransitionType, StateMachineTransition> istransition in mTransitions)
				{
					if(istransition.Key == TransitionType.AI_CONTROL_TRANSITION)
					{
						return istransition.Value;
					}
				}
			}
			else
			{
				mCheck = true;
			}
		}
		if(Input.GetKeyUp(KeyCode.T) || Input.GetButtonUp("XboxY"))
		{
			foreach(KeyValuePair<TransitionType, StateMachineTransition> istransition in mTransitions)
			{
				if(istransition.Key == TransitionType.PLAYER_CONTROL_TRANSITION)
				{
					return istransition.Value;
				}
			}
		}
		return null;
	}
}
