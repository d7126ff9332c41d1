/*
 * Steers a unit toward the nearest planet it has not recently reached, and each physics step
 * checks whether to hand off to energy chasing or bounty seeking. onEntrance picks a first target.
 * updateState picks the nearest unbuffered planet again, logs planets it arrives at in a bounded
 * buffer, and pushes the unit toward its target with impulses. onExit clears the buffer and the
 * target but keeps the last target, so the next entrance excludes that planet from the first pick.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlanetSeekState : StateMachineState
{
    /// <summary>
    /// Planets reached recently, oldest first; any planet in this list is skipped when a target is
    /// chosen.
    /// </summary>
    private List<GameObject> mLatestPlanets = new List<GameObject>();
    /// <summary>
    /// The target held at the last exit; the next entrance adds it to the buffer so the unit does
    /// not turn straight back to it.
    /// </summary>
    private GameObject mFailedBountyShame;
    private GameObject mTarget;

    /// <summary>
    /// These field defaults apply only if init is never called; init's own defaults differ for
    /// speed (0.1) and arrive distance (20).
    /// </summary>
    public int mPlanetBuffer = 3;
    public float mMoveSpeed = 2f;
    public float mArriveDistance = 10f;
    public float mEnergyRange = 50f;
    public int mMinimumBounty = 10;

    public PlanetSeekState()
    {
    }


    public virtual void init(int stateID, int planetBuffer = 3, float moveSpeed = .1f, float arriveDistance = 20, float energyRange = 50f, int minimumBounty = 10)
    {
        mStateID = stateID;
        mPlanetBuffer = planetBuffer;
        mMoveSpeed = moveSpeed;
        mArriveDistance = arriveDistance;
        mEnergyRange = energyRange;
        mMinimumBounty = minimumBounty;
        mType = StateType.PLANET_SEEK;
    }

    /// <summary>
    /// A target is picked only when none is held, and unit must be non-null because its position is
    /// read. The comparison is &lt;=, so on equal distances the planet later in SpaceObject.Planets
    /// wins.
    /// </summary>
    public override void onEntrance(GameObject unit = null)
    {
        if (mTarget == null)
        {
            float minDist = float.PositiveInfinity;

            // With a buffer size of 0 the previously exited target is not excluded.
            if (mFailedBountyShame != null && mPlanetBuffer > 0)
                mLatestPlanets.Add(mFailedBountyShame);


            foreach (Planet2D planet in SpaceObject.Planets)
            {
                float dist = Vector3.Distance(unit.transform.position, planet.transform.position);
                if (dist <= minDist)
                {
                    bool notInBuffer = true;
                    foreach (GameObject gameObject in mLatestPlanets)
                    {
                        if (gameObject == planet.gameObject)
                        {
                            notInBuffer = false;
                            break;
                        }
                    }

                    if (notInBuffer)
                    {
                        mTarget = planet.gameObject;
                        minDist = dist;
                    }
                }
            }
        }
    }

    public override void onExit()
    {
        mFailedBountyShame = mTarget;

        mLatestPlanets.Clear();
        mTarget = null;
    }

    /// <summary>
    /// Checks in priority order each step: any energy within mEnergyRange leaves through
    /// ENERGY_CHASE_TRANSITION; otherwise a visible planet with enough bounty leaves through
    /// BOUNTY_SEEK_TRANSITION; otherwise the unit keeps steering. Returning null keeps this state
    /// active.
    /// </summary>
    public override StateMachineTransition updateState(GameObject unit)
    {
        foreach (Energy energy in SpaceObject.Energies)
        {
            if (Vector3.Distance(unit.transform.position, energy.gameObject.transform.position) <= mEnergyRange)
            {
                // If no energy transition is registered, the loop simply moves on and the unit
                // keeps seeking planets.
                foreach (var transition in mTransitions)
                {
                    if (transition.Key == TransitionType.ENERGY_CHASE_TRANSITION)
                    {
                        return transition.Value;
                    }
                }
            }
        }

        float minDist = float.PositiveInfinity;
        foreach (Planet2D planet in SpaceObject.Planets)
        {

            // A planet counts as a bounty only if it has a generator whose surface energy is at
            // least mMinimumBounty, e.g. 10 with the usual init values.
            if (planet.getGenerator() != null && planet.getGenerator().getSurfaceEnergy() >= mMinimumBounty)
            {
                var hit= new RaycastHit();
                var fwd = planet.transform.position - unit.transform.position;
                // The ray tests layer 15 only and is cut off at the planet's distance. The first
                // layer-15 collider hit must be the planet itself, so another layer-15 collider in
                // between blocks the bounty transition.
                int layerMask = 1 << 15;

                if (Physics.Raycast(unit.transform.position, fwd, out hit, fwd.magnitude, layerMask) && hit.collider.gameObject == planet.gameObject )
                {
                    foreach (var transition in mTransitions)
                    {
                        if (transition.Key == TransitionType.BOUNTY_SEEK_TRANSITION)
                        {
                            return transition.Value;
                        }
                    }
                }
            }

            // The nearest-planet search also covers planets that failed the bounty test. mTarget
            // is not cleared first, so if every planet is buffered, the previous target stays.
            float dist = Vector3.Distance(unit.transform.position, planet.transform.position);
            if (dist <= minDist)
            {
                bool notInBuffer = true;
                foreach (GameObject gameObject in mLatestPlanets)
                {
                    if (gameObject == planet.gameObject)
                    {
                        notInBuffer = false;
                        break;
                    }
                }

                if (notInBuffer)
                {
                    mTarget = planet.gameObject;
                    minDist = dist;
                }
            }
        }
        // Arriving logs the target; once the count passes mPlanetBuffer the oldest entry is
        // dropped. With a buffer of 3, the fourth arrival removes the first. The next step's
        // search then skips the arrived planet.
        if (mTarget != null && Vector3.Distance(unit.transform.position, mTarget.transform.position) < mArriveDistance)
        {
            mLatestPlanets.Add(mTarget);
            if (mLatestPlanets.Count > mPlanetBuffer)
            {
                mLatestPlanets.RemoveAt(0);
            }
        }

        if (mTarget != null)
        {
            // Each physics step adds an impulse of length mMoveSpeed toward the target. The second
            // normalize and scale only size the debug ray to the full distance.
            Vector3 v = mTarget.transform.position - unit.transform.position;
            v.Normalize();
            v *= mMoveSpeed;
            unit.rigidbody.AddForce(v, ForceMode.Impulse);
            v.Normalize();
            float a = Vector3.Distance(mTarget.transform.position, unit.transform.position);
            v *= a;
            Debug.DrawRay(unit.transform.position, v, Color.yellow);
        }

        // Runs every step, even when no target exists.
        faceMovement(unit);
        return null;
    }
}
