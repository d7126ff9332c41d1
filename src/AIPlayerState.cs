/*
 * Walks a unit forward over planet surfaces automatically. When a planet with more surface energy
 * lies straight above the unit, it hands the ray distance to AIJumpState and takes the jump
 * transition. Each update first checks for enemies within DerpState.Range, then tracks arriving on
 * and leaving planets, then tries a jump, and finally lets the T key or XboxY button hand control
 * to the player. mOnPlanet, mTimer and mPrevPlanet together remember the planet most recently
 * left, so it is not picked again until the timer runs out on the next planet.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIPlayerState : PlayerControlState{
	EnergyGenerator mPlanetEnergy;
	GameObject mPrevPlanet = null;
	private float mTimer;
	private bool mOnPlanet;
	/// <summary>
	/// Seconds, counted down with Time.deltaTime, before the planet just left may be chosen as a
	/// jump target again.
	/// </summary>
	private int mBufferTime = 5;
	private int mJumpRange = 100;
	
	public override void init (int stateID)
	{
		mStateID = stateID;
		mType = StateType.AI_PLAYER;
	}
	
	
	
	public override void onEntrance (GameObject unit = null)
	{
		// Flips on every entrance; updateState rotates the GUI 180° only while it is true.
		mTurned = !mTurned;
		isJumping = false;
		Speed = 1.2f;
		mTimer = mBufferTime;
		if(!unit)
			return;
		
		mUnit = unit;
		mIndicator= (OnPlanetIndicator)mUnit.GetComponent("OnPlanetIndicator");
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
			mIndicator = (OnPlanetIndicator)mUnit.GetComponent("OnPlanetIndicator");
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
				
		// On leaving, remember the planet and restart the buffer. mOnPlanet is only set further
		// down, so parenting and the countdown start on the update after arrival.
		if(!mIndicator.OnPlanet() && mOnPlanet)
		{
			mTimer = mBufferTime;
			mPrevPlanet = mIndicator.getPlanet().gameObject;
			mOnPlanet = false;
			mUnit.transform.parent = null;
		}
		else if(mOnPlanet)
		{
			mUnit.transform.parent = mIndicator.getPlanet().transform;
			mPlanetEnergy = (EnergyGenerator)mIndicator.getPlanet().gameObject.GetComponent("EnergyGenerator");
			mTimer -= Time.deltaTime;
			if(mTimer <= 0)
				mPrevPlanet = null;
		}
		
		if(mIndicator.OnPlanet() && !mOnPlanet)
		{
			mOnPlanet = true;
		}
		
		if(mIndicator.OnPlanetSurface() && mIndicator.getPlanet())
		{
			 // attach the player to the nearest planet
			 mUnit.transform.parent = mIndicator.getPlanet().transform;
			
			
			Move(new Vector3(0, 0, 1.0f));
			standUp();
			if(mPlanetEnergy)
			{
				Ray ray = new Ray(mUnit.transform.position, mUnit.transform.TransformDirection(Vector3.up));
				RaycastHit hit = new RaycastHit();
				var jump = Physics.Raycast(ray, out hit, mJumpRange);
				if(jump)
				{
					// A hit object with no EnergyGenerator counts as energy 2, so from a planet
					// with 0 or 1 surface energy it can still be a target if it is tagged Planet.
					int energy = 2;		
					EnergyGenerator generator = (EnergyGenerator)hit.collider.gameObject.GetComponent("EnergyGenerator");
					if(generator)
					{
						energy = generator.getSurfaceEnergy();
					}
					if(hit.collider.gameObject != mPrevPlanet || !mPrevPlanet)
					{
							if(mPlanetEnergy.getSurfaceEnergy() < energy && hit.collider.CompareTag("Planet"))
							{
								
							AIJumpState.JumpDistance = hit.distance;
							foreach(KeyValuePair<TransitionType, StateMachineTransition> istransition in mTransitions)
							{
								if(istransition.Key == TransitionType.AI_JUMP_TRANSITION)
								{
									return istransition.Value;
								}
							}
						}
					}
				}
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
