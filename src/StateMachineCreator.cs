/*
 * Builds a unit's state machine from XML in one streaming pass. Element starts create the machine
 * data, states and transitions, and text nodes fill in transition fields. End tags attach each
 * transition to the state created last, add states, and on the unit end tag hand everything to the
 * StateMachine. A transition must therefore be nested inside its state's element. The built-in set
 * builds the same kinds of states directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.IO;
using Debug = UnityEngine.Debug;

public class StateMachineData
{
    public Vector3 position = new Vector3(0, 0, 0);
    public int initialState;
    public List<StateMachineState> states = new List<StateMachineState>();
}

/// <summary>
/// Transition type and target ID collected from text nodes until the transition end tag.
/// </summary>
public class TransitionData
{
    public TransitionType type;
    public int id;
}

/// <summary>
/// Builds a unit's state machine and hands it to the StateMachine on the same object, from the unit
/// file named by Filename (relative to the program's folder) or, left empty, from four built-in states.
/// </summary>
public class StateMachineCreator : MonoBehaviour
{
    public String Filename = String.Empty;
    public GameObject EnemyPrefab;

    /// <summary>
    /// Parser cursors shared by the element, text and end handlers; each handler works on whatever
    /// the previous one left here.
    /// </summary>
    private XmlReader mReader;

    private StateMachineData readInStateMachine;

    private TransitionData readInTransition;

    private StateMachineState targetState;

    private StateMachineTransition targetTransition;

    private void Start()
    {
        if (Filename != String.Empty)
        {
            // Path.Combine returns Filename unchanged if it is already an absolute path. The
            // machine is built only when the unit end tag is reached.
            mReader = XmlReader.Create(Path.Combine(AppContext.BaseDirectory, Filename));
            ReadFile();
            return;
        }

        readInStateMachine = new StateMachineData();

        // State 0 is the planet-seeking state added next, so units start by seeking planets.
        readInStateMachine.initialState = 0;

        targetState = new PlanetSeekState();
        ((PlanetSeekState)targetState).init(0, 3, .1f, 20f, 50f, 10);
        // MakeTransition casts its number to TransitionType and also uses it as the target ID.
        // MakeTransition(3), for example, gives type (TransitionType)3 leading to state 3.
        MakeTransition(1);
        MakeTransition(3);
        readInStateMachine.states.Add(targetState);

        targetState = new EnergyCollectState();
        ((EnergyCollectState)targetState).init(1, .3f, 100f, 50f, 25f, 10, 35);
        MakeTransition(0);
        MakeTransition(2);
        MakeTransition(3);
        readInStateMachine.states.Add(targetState);

        targetState = new ObstacleAvoidState();
        ((ObstacleAvoidState)targetState).init(2, 25f, 20f, .1f);
        MakeTransition(1);
        readInStateMachine.states.Add(targetState);

        targetState = new BountySeekState();
        ((BountySeekState)targetState).init(3, 10, .4f, 35f);
        MakeTransition(0);
        MakeTransition(1);
        readInStateMachine.states.Add(targetState);


        CreateUnit();
    }

    /// <summary>
    /// readElement keeps the name of the last opened element so text nodes know which field they
    /// belong to; end tags do not reset it.
    /// </summary>
    private void ReadFile()
    {
        string readElement = String.Empty;

        while (mReader.Read())
        {
            switch (mReader.NodeType)
            {
                case XmlNodeType.Element:
                    ManageElement(mReader.Name);
                    readElement = mReader.Name;
                    break;
                case XmlNodeType.Text:
                    ManageText(mReader.Value, readElement);
                    break;
                case XmlNodeType.EndElement:
                    ManageEnd(mReader.Name);
                    break;
            }
        }
    }

    private void ManageElement(string name)
    {
        switch (name)
        {
            case "unit":
                readInStateMachine = new StateMachineData();
                // Int32.Parse throws when an attribute is missing or not a number. The file's y
                // goes to Y and x to Z, so x="5" y="2" gives (0, 2, 5).
                readInStateMachine.initialState = Int32.Parse(mReader.GetAttribute("initialState"));
                readInStateMachine.position = new Vector3(0, Int32.Parse(mReader.GetAttribute("y")), Int32.Parse(mReader.GetAttribute("x")));
                break;

            case "state":
                // Each state's kind and ID come from attributes; a type number matching no case
                // creates nothing and leaves targetState as it was.
                Int32 stateType = Int32.Parse(mReader.GetAttribute("type"));
                Int32 stateID = Int32.Parse(mReader.GetAttribute("id"));
                ManageCreateState(stateType, stateID);
                break;

            case "transition":
                readInTransition = new TransitionData();
                targetTransition = new StateMachineTransition();
                break;

        }
    }

    /// <summary>
    /// Only the ID comes from the file; every state kind gets fixed tuning values, the same as in
    /// the built-in set.
    /// </summary>
    private void ManageCreateState(int stateType, int id)
    {
        switch ((StateType)stateType)
        {
            case StateType.ENERGY_COLLECT:
                targetState = new EnergyCollectState();
                ((EnergyCollectState)targetState).init(id, .3f, 100f, 50f, 25f, 10, 35);
                break;
            case StateType.OBSTACLE_AVOID:
                targetState = new ObstacleAvoidState();
                ((ObstacleAvoidState)targetState).init(id, 25f, 20f, .1f);
                break;
            case StateType.PLANET_SEEK:
                targetState = new PlanetSeekState();
                ((PlanetSeekState)targetState).init(id, 3, .1f, 20f, 50f, 10);
                break;
            case StateType.BOUNTY_SEEK:
                targetState = new BountySeekState();
                ((BountySeekState)targetState).init(id, 10, .4f, 35f);
                break;
            case StateType.AI_PLAYER:
                targetState = new AIPlayerState();
                ((AIPlayerState)targetState).init(id);
                break;
            case StateType.PLAYER_CONTROL:
                targetState = new PlayerControlState();
                ((PlayerControlState)targetState).init(id);
                break;
            case StateType.AI_JUMP:
                targetState = new AIJumpState();
                ((AIJumpState)targetState).init(id);
                break;
            case StateType.DERP_AROUND:
                targetState = new DerpState();
                ((DerpState)targetState).init(id);
                break;

        }
    }

    /// <summary>
    /// Text is routed by the last opened element, so only type and id elements inside a transition
    /// carry data.
    /// </summary>
    private void ManageText(string value, string name)
    {
        switch (name)
        {
            case "type":
                readInTransition.type = (TransitionType)Int32.Parse(value);
                break;
            case "id":
                readInTransition.id = Int32.Parse(value);
                break;
        }
    }

    private void ManageEnd(string name)
    {
        switch (name)
        {
            case "unit":
                CreateUnit();
                break;

            case "state":
                readInStateMachine.states.Add(targetState);
                break;

            case "transition":
                // addTransition keys by type, so a second transition of the same type on one state
                // replaces the first.
                targetTransition.init(readInTransition.type, readInTransition.id);
                targetState.addTransition(targetTransition);
                break;
        }
    }

    private void MakeTransition(int id)
    {
        targetTransition = new StateMachineTransition();
        targetTransition.init((TransitionType)id, id);
        targetState.addTransition(targetTransition);
    }

    /// <summary>
    /// If the object has no StateMachine, the collected data is dropped without error. Otherwise
    /// the states are registered and init enters the initial state.
    /// </summary>
    private void CreateUnit()
    {
        StateMachine machine = GetComponent("StateMachine") as StateMachine;
        if (machine)
        {
            machine.setInitialStateID(readInStateMachine.initialState);
            foreach (StateMachineState state in readInStateMachine.states)
            {
                machine.addState (state);
            }
            machine.init ();
        }

    }

}
