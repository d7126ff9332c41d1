/*
 * Runs a unit's states: states are registered by ID, init enters the initial state, and each
 * FixedUpdate asks the current state for a transition and switches when one is returned. It then
 * shows the current state's GUI material. init must run after the states are added and before the
 * first FixedUpdate, which reads mCurrentState directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class StateMachine : MonoBehaviour
{
    public List<Material> GUIMats = new List<Material>();
    public GameObject GUIState;

    protected Dictionary<int, StateMachineState> mStates = new Dictionary<int, StateMachineState>();
    protected StateMachineState mCurrentState;
    protected int mInitialStateID;
    protected GameObject mUnit;

    private void Start()
    {
    }

    public void init()
    {
        mUnit = gameObject;
        transitionToState(mInitialStateID);
    }

    public void addState(StateMachineState state)
    {
        // Adding a state with an existing ID replaces the earlier one.
        mStates[state.getID()] = state;
    }

    public void setInitialStateID(int id)
    {
        mInitialStateID = id;
    }

    protected void transitionToState(int targetID)
    {
        if (mCurrentState != null)
        {
            mCurrentState.onExit();
        }

        // An unregistered ID throws KeyNotFoundException after the old state's onExit has already
        // run.
        mCurrentState = mStates[targetID];
        if (mCurrentState != null)
        {
            mCurrentState.onEntrance(mUnit);
        }
    }

    private void FixedUpdate()
    {
        StateMachineTransition t = mCurrentState.updateState(mUnit);
        if (t != null)
        {
            transitionToState(t.getTargetID());
        }

        // GUIMats is indexed by the numeric StateType; a type without a material leaves the
        // current one in place.
        if (GUIMats.Count > (int)mCurrentState.getType())
        {
            GUIState.renderer.material = GUIMats[(int)mCurrentState.getType()];
        }
    }
}
