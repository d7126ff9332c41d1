/*
 * Lists two control modes, tablet and controller, as enum values zero and one.
 */
using UnityEngine;

public enum ControlOption
{
	TabletMode,
	ControllerMode
}
