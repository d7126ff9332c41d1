/*
 * Names four stick directions numbered zero to three, with NONE as minus one.
 */
using UnityEngine;

public enum StickDirection
{
	NONE = -1,
	LEFT,
	RIGHT,
	UP,
	DOWN
}
