/*
 * Base for every unit state: it holds the type, the ID and the outgoing transitions keyed by
 * TransitionType. Subclasses implement entrance, exit and a per-step update that returns a
 * transition from mTransitions to leave, or null to stay.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class StateMachineState
{
    protected StateType mType;
    protected int mStateID;

    /// <summary>
    /// One transition per type; addTransition overwrites an existing entry of the same type.
    /// </summary>
    protected Dictionary<TransitionType, StateMachineTransition> mTransitions = new Dictionary<TransitionType, StateMachineTransition>();

    protected StateMachineState()
    {
    }

    public void addTransition(StateMachineTransition transition)
    {
        mTransitions[transition.getTransitionType()] = transition;
    }

    /// <summary>
    /// Sets only the ID; mType keeps its default unless a subclass sets it, and StateMachine uses
    /// getType to pick GUI materials.
    /// </summary>
    public virtual void init(int stateID)
    {
        mStateID = stateID;
    }

    public abstract void onEntrance(GameObject unit = null);

    public abstract void onExit();

    public abstract StateMachineTransition updateState(GameObject unit);

    public StateType getType()
    {
        return mType;
    }

    public int getID()
    {
        return mStateID;
    }

    /// <summary>
    /// Turns the unit to face its velocity; a unit at rest keeps its heading.
    /// </summary>
    protected void faceMovement(GameObject unit)
    {
        var velocity = unit.rigidbody.velocity;
        if (velocity != Vector3.zero)
        {
            unit.transform.rotation = Quaternion.LookRotation(velocity);
        }
    } 
}
