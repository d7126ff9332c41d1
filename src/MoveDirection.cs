/*
 * Gives CW the value zero and CCW one, with NONE set to minus one.
 */
using UnityEngine;

public enum MoveDirection
{
	NONE = -1,
	CW,
	CCW
}
