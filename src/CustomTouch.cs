/*
 * Value record of one touch: current and starting positions, type, lifetime, distance, hold flag
 * and ID.
 */
using System;
using UnityEngine;

public struct CustomTouch
{
	public Vector2 Position;
	public Vector2 OriginalPosition;
	public TouchType Type;
	public float LifeTime;
	public float DistanceTraveled;
	public bool Holding;
	public int ID;

}
