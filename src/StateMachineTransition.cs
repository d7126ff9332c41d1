/*
 * Pairs a transition type, which states use to look it up, with the ID of the state that
 * StateMachine switches to when the transition is returned; until init is called both hold default
 * values.
 */
using UnityEngine;

public class StateMachineTransition
{
    protected TransitionType mType;
    protected int mTargetID;

    public StateMachineTransition()
    {
    }

    public void init(TransitionType type, int targetID)
    {
        mType = type;
        mTargetID = targetID;
    }

    public TransitionType getTransitionType()
    {
        return mType;
    }

    public int getTargetID()
    {
        return mTargetID;
    }
}
