/*
 * Data on a menu planet button. MenuGUI fills in LevelName and Foliage.
 */
using UnityEngine;

public class LevelNameHolder : MonoBehaviour {
	public string LevelName;
	public GameObject SelectHalo;
	public GameObject Foliage;
}
