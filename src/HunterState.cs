/*
 * Names two hunter states, IDLE as zero and ECHASE as one.
 */
using UnityEngine;

public enum HunterState
{
	IDLE,
	ECHASE
	
}
