/*
 * This condition is met while its own planet is charged. Each instance adds itself to a static
 * list on Start, and EnergyGenerator messages every listed object whenever a planet's charge
 * changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChargedPlanetCondition : Condition {

	bool mMet;
	
	public static List<GameObject> Registered = new List<GameObject>(); 
	
	void Start () {
		Registered.Add(gameObject);
	}
	
	void OnDestroy () {
		Registered.Remove(gameObject);
	}

    public override bool isMet()
    {
        return mMet;
    }
	
	void OnChargePlanet(GameObject target)
	{
		if(target == gameObject) mMet = true;
	}
	
	void OnDeadPlanet(GameObject target)
	{
		if(target == gameObject) mMet = false;
	}
}
