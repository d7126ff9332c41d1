using UnityEngine;

public enum ObstacleType
{
	Rebound,//bounces player off, heavier bounce than normal
	/// <summary>
	/// None sits after Rebound, so the default value zero means Rebound.
	/// </summary>
	None,
	SIZE
}
