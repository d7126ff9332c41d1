/*
 * A walker that registers itself in SpaceObject.Enemies so planets pull it, sticks to the planet
 * it lands on by parenting to it, and walks across that surface. While it stands on a planet whose
 * EnergyGenerator is not generating, it casts a ray straight up and jumps toward any planet the
 * ray finds within JumpRange. After leaving a planet it will not jump back to that planet until
 * BufferTime seconds have passed on the next one.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlanetDweller : SpacePlayer2D
{
    public EnergyGenerator planetEnergy;

    public GameObject prevPlanet;
    public float Timer;
    public int BufferTime = 5;

    public int JumpRange = 80;
    public float JumpConst = 50.0f;

    public GameObject collide;

    void Start()
    {
        Timer = BufferTime;
        SpaceObject.Enemies.Add(gameObject);
    }

	void OnDestroy() 
	{ 
		SpaceObject.Enemies.Remove(gameObject); 
	}

    void Update()
    {
    }

    void FixedUpdate()
    {
        // Leaving a planet remembers it as prevPlanet and restarts the timer that blocks jumping
        // straight back.
        if (!OnPlanet() && closestPlanet)
        {
            Timer = BufferTime;
            prevPlanet = closestPlanet.gameObject;
            closestPlanet = null;
            transform.parent = null;
        }
        else if (closestPlanet)
        {
            transform.parent = closestPlanet.transform;
            Timer -= Time.deltaTime;
            // Once the timer runs out on the current planet, prevPlanet is forgotten and any
            // planet becomes a valid target again.
            if (Timer <= 0)
            {
                prevPlanet = null;
            }
        }
        if (onSurface && closestPlanet)
        {
            transform.parent = closestPlanet.transform;
            Move(new Vector3(0, 0, 1));
            standUp();
            if (planetEnergy)
            {
                // a ray going up from here
                Ray ray = new Ray(transform.position, transform.TransformDirection(Vector3.up));
                RaycastHit hit = new RaycastHit(); // for the hit

                // The inverted mask hits every layer except the dweller's own, so the ray never
                // finds itself or anything else sharing its layer.
                int mask = (1 << gameObject.layer);
                mask = ~mask;

                bool planetCheck = Physics.Raycast(ray, out hit, JumpRange, mask);
                if (planetCheck)
                {
                    collide = hit.collider.gameObject;

                    if (hit.collider.gameObject != prevPlanet ||
                        !prevPlanet)
                    {
                        if (!planetEnergy.isGenerating() && hit.collider.CompareTag("Planet"))
                        {
                            // Jump speed grows with the gap: a planet 40 units above gives a speed
                            // of 60, and landing resets it to JumpConst.
                            JumpSpeed = hit.distance * 1.5f;
                            Jump();
                        }
                    }
                }

            }
        }

    }

    void OnTriggerEnter(Collider collider)
    {
        // A loose energy, one with no parent, entering the trigger while the dweller is on a
        // planet makes it jump.
        if (collider.gameObject.CompareTag("Energy"))
            if (!collider.gameObject.transform.parent && closestPlanet)
                 Jump();
    }

    void OnCollisionEnter(Collision collision)
    {
        isJumping = false;
        JumpSpeed = JumpConst;

        Planet2D planet = collision.gameObject.GetComponent("Planet2D") as Planet2D;
        if (planet)
        {
            // Walking speed follows the planet's gravity, so Gravity 10 gives 0.04.
            Speed = planet.Gravity / 250;
            closestPlanet = planet;
            planetEnergy = collision.gameObject.GetComponent("EnergyGenerator") as EnergyGenerator;
            onSurface = true;
        }

        // Bumping into the player reverses the walking direction.
        if (collision.gameObject.CompareTag("Player"))
            mTurned = !mTurned;

        if (collision.gameObject.CompareTag("Energy"))
            Destroy(collision.gameObject);
    }

    void OnCollisionExit(Collision collision)
    {
        Planet2D planet = collision.gameObject.GetComponent("Planet2D") as Planet2D;
        if (planet)
        {
            // Leaving any planet clears the surface flag and the generator. closestPlanet stays
            // set until FixedUpdate sees that the dweller is off the planet.
            planetEnergy = null;
            onSurface = false;
        }
    }

}
