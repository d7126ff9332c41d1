/*
 * Builds a three-state machine in code on Awake: planet seeking, energy collecting and obstacle
 * avoiding. Planet seek can go to energy collect, energy collect back to planet seek or on to
 * obstacle avoid, and obstacle avoid back to energy collect. There is no bounty state here, and
 * obstacle avoid gets 20 as its first value instead of the creator's 25.
 */
using UnityEngine;

public class StateMachineInit : MonoBehaviour
{
    /// <summary>
    /// Registers three states, picks state 0 as the start and starts the machine.
    /// </summary>
    private void Awake()
    {
        // Without a StateMachine on this object, machine is null and the first addState call
        // throws NullReferenceException.
        StateMachine machine = gameObject.GetComponent<StateMachine>();

        PlanetSeekState planetSeekState = new PlanetSeekState();
        planetSeekState.init(0, 3, .1f, 20f, 50f, 10);

        EnergyCollectState energyCollectState = new EnergyCollectState();
        energyCollectState.init(1, .3f, 100f, 50f, 25f, 10, 35);

        ObstacleAvoidState obstacleAvoidState = new ObstacleAvoidState();
        obstacleAvoidState.init(2, 20f, 20f, .1f);

        // This one instance is registered on both the planet-seek and obstacle-avoid states; it
        // holds only a type and target ID, so sharing it changes nothing.
        StateMachineTransition transitionToEnergyCollect = new StateMachineTransition();
        transitionToEnergyCollect.init(TransitionType.ENERGY_CHASE_TRANSITION, 1);

        StateMachineTransition transitionToPlanetSeek = new StateMachineTransition();
        transitionToPlanetSeek.init(TransitionType.PLANET_SEEK_TRANSITION, 0);

        StateMachineTransition transitionToObstacleAvoid = new StateMachineTransition();
        transitionToObstacleAvoid.init(TransitionType.OBSTACLE_AVOID_TRANSITION, 2);

        planetSeekState.addTransition(transitionToEnergyCollect);
        energyCollectState.addTransition(transitionToPlanetSeek);
        energyCollectState.addTransition(transitionToObstacleAvoid);
        obstacleAvoidState.addTransition(transitionToEnergyCollect);

        machine.addState(planetSeekState);
        machine.addState(energyCollectState);
        machine.addState(obstacleAvoidState);

        // Setting the start state and calling init here in Awake gives the machine a current state
        // before its first FixedUpdate.
        machine.setInitialStateID(0);
        machine.init();
    }
}
