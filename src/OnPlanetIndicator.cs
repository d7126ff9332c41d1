/*
 * Tracks the planet a unit belongs to and whether it touches one. The planet is the one with the
 * strongest ActiveGravity passed to SetGravityUpdate; collisions with any Planet2D set the surface
 * flag.
 */
using UnityEngine;

public class OnPlanetIndicator : MonoBehaviour
{
	public int OnPlanetProximity = 5;
	private bool mOnSurface = false;
	Planet2D closestPlanet = null;
	
	public Planet2D getPlanet() {
		return closestPlanet;
	}
	
	public bool OnPlanet()
	{
		if(closestPlanet != null)
		{
			float dist = (closestPlanet.transform.position - transform.position).magnitude;
			// Treats the x scale as a diameter: a 40-scale planet has radius 20, so a unit 23 from
			// its centre is within the default proximity of 5.
			return Mathf.Abs(dist - closestPlanet.transform.lossyScale.x/2) 
			< OnPlanetProximity;
		}
		
		return false;
	}
	
	public bool OnPlanetSurface()
	{
		return mOnSurface;
	}
	
	
	void OnCollisionStay(Collision collision)
	{
		Planet2D planet = (Planet2D)collision.gameObject.GetComponent("Planet2D");
		if(planet)
		{
			mOnSurface = true;
		}
	}
	
	void OnCollisionExit(Collision collision)
	{
		Planet2D planet = (Planet2D)collision.gameObject.GetComponent("Planet2D");
		if(planet)
		{
			mOnSurface  = false;
		}
	}
	
	
	public void SetGravityUpdate(Planet2D planet)
	{
		if(closestPlanet == null)
		{
			closestPlanet = planet;
		}
		else if(closestPlanet != planet)
		{
			// A tie keeps the current planet.
			if(closestPlanet.ActiveGravity < planet.ActiveGravity)
			{
				closestPlanet = planet;
			}
		}	
	}
	
}
