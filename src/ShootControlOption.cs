/*
 * Offers Normal and Invert shooting options; trailing SIZE equals two, their count.
 */
using UnityEngine;

public enum ShootControlOption
{
	Normal,
	Invert,
	SIZE
}
