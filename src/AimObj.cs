using UnityEngine;

/// <summary>
/// Value type, so copies passed around do not share changes to dir or charge.
/// </summary>
public struct AimObj
{
	//direction of the shot
	public Vector2 dir;
	//proportion (and effectively charge time)
	public float proportionCharged;
	//flag for enabling / disabling shooting
	public bool shouldCharge;
}
