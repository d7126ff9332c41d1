using UnityEngine;

/// <summary>
/// Plain class, not a MonoBehaviour, so Start and Update are never called by Unity.
/// </summary>
public class Zoom 
{
	
	public Zoom()
	{
	
	}

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
