/*
 * Lists six touch kinds, Select through Aim, numbered zero to five.
 */
using UnityEngine;

public enum TouchType
{
	Select,
	Jump,
	Shoot,
	Boost,
	Switch,
	Aim
}
