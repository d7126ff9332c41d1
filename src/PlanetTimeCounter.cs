/*
 * Times each stretch the player spends off a planet surface, prints the seconds on landing and
 * then starts over; it needs a SpacePlayer2D on the same object.
 */
using UnityEngine;

public class PlanetTimeCounter : MonoBehaviour {

    double ElapsedTime;
    bool timing = false;

    void FixedUpdate()
    {
        if (!GetComponent<SpacePlayer2D>().OnPlanetSurface())
        {
            if (!timing)
            {
                timing = true;
            }
            ElapsedTime += Time.deltaTime;
        }
        else if (timing)
        {
            timing = false;
            print(ElapsedTime);
            ElapsedTime = 0;
        }

    }
}
