/*
 * Pairs a Sun GameObject with an integer Collected count as plain value data.
 */
using UnityEngine;

public struct CollectionInfo
{
	public GameObject Sun;
	public int Collected;
}
