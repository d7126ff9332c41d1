/*
 * Lists five nebula kinds; SIZE comes last, so its value five equals their count.
 */
using UnityEngine;

public enum NebulaType
{
	Transport,
	Gelatin,
	EnergyMagnet,
	SpeedBoost,
	Vampire,
	SIZE
}
