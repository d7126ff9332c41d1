/*
 * Static registries of energies, planets, enemies and suns, plus the player references, let
 * gravity sources and cameras find each other. CalcGrav turns a distance into an inverse-square
 * pull toward the base object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpaceObject : MonoBehaviour
{
    public static List<Energy> Energies = new List<Energy>();
    public static List<Planet2D> Planets = new List<Planet2D>();
    public static List<GameObject> Enemies = new List<GameObject>();
    public static List<Star> Suns = new List<Star>();
    public static SpacePlayer2D PlayerScript;
    public static GameObject Player;

    public static Rigidbody rigidReference = null;

    int numEnergy;

    void Start()
    {
    }


    void Update()
    {
        if (numEnergy != Energies.Count)
        {
            numEnergy = Energies.Count;
        }
    }

    public static Vector3 CalcGrav(GameObject baseObj, GameObject obj, float gravity, out float activeGravity, float distanceOffset = 0, bool ignoreRestrict = false)
    {
        // Example: gravity 10 at distance 20 gives 100 × 10 / 400 = 2.5, a pull of 2.5 toward
        // baseObj. At distance 30 it gives about 1.1, which becomes zero, or 20 when
        // ignoreRestrict is set.
        float distance = (baseObj.transform.position - obj.transform.position).magnitude;
        distance -= distanceOffset;
        activeGravity = 100 * (gravity / (distance * distance));
        
        if (activeGravity > 2 || ignoreRestrict)
        {
            Vector3 direction = baseObj.transform.position - obj.transform.position;
            direction.Normalize();
            if (activeGravity <= 2)
            {
                activeGravity = 20;
            }
            direction *= activeGravity;
            return direction;
        }
        return Vector3.zero;
    }
}
