/*
 * Defines two video commands, Stop as zero and Play as one.
 */
using UnityEngine;

public enum VideoControls
{
	Stop,
	Play
}
