/*
 * Four marker transforms mark the edges of a rectangular play area in the z–y plane. Their
 * positions are read once at start, so moving the markers later does not move the bounds, and the
 * markers are stretched to span the area. Each physics step, an object that leaves one side
 * reappears on the opposite side, with its other coordinate mirrored around the area's centre.
 */
using UnityEngine;

public class PlayerSystemBound : MonoBehaviour {

    //    Top
    //   _______
    //  |       |
    //L |       | R
    //  |_______|
    //   Bottom
	
    public	UnityEngine.Transform LeftBoundMarker;
	public	UnityEngine.Transform RightBoundMarker;
	public	UnityEngine.Transform UpBoundMarker;
	public	UnityEngine.Transform DownBoundMarker;

    float	LeftBound;
	float	RightBound;
	float	UpBound;
	float	DownBound;

    public  bool ScreenWrap = true;

    float SystemWidth;
    float SystemHeight;

    float	WidthCenter;
    float	HeightCenter;

	// Use this for initialization
	void Start () 
    {
		LeftBound = LeftBoundMarker.position.z;
		RightBound = RightBoundMarker.position.z;
		UpBound = UpBoundMarker.position.y;
		DownBound = DownBoundMarker.position.y;
		
		// Width and height come out positive only when the right marker lies at higher z than the
		// left and the up marker at higher y than the down.
		SystemWidth = RightBound - LeftBound;
		SystemHeight = UpBound - DownBound;

		WidthCenter = (RightBound + LeftBound) / 2;
		HeightCenter = (UpBound + DownBound) / 2;

        LeftBoundMarker.localScale = new Vector3(LeftBoundMarker.localScale.x, SystemHeight, LeftBoundMarker.localScale.z);
        RightBoundMarker.localScale = new Vector3(RightBoundMarker.localScale.x, SystemHeight, RightBoundMarker.localScale.z);
        UpBoundMarker.localScale = new Vector3(UpBoundMarker.localScale.x, UpBoundMarker.localScale.y, SystemWidth);
        DownBoundMarker.localScale = new Vector3(DownBoundMarker.localScale.x, DownBoundMarker.localScale.y, SystemWidth);
	}

    void FixedUpdate () 
    {
        if (ScreenWrap)
        {
            if (transform.position.z > RightBound)
            {
				// Example: left 0, right 100, down -50, up 50. An object at z 101, y 20 moves to z
				// 1, y -20.
				transform.position = new Vector3(transform.position.x, 2 * HeightCenter - transform.position.y, transform.position.z - SystemWidth);
            }
            else if (transform.position.z < LeftBound)
            {
				transform.position = new Vector3(transform.position.x, 2 * HeightCenter - transform.position.y, transform.position.z + SystemWidth);
            }

            // This check runs after the side check, so a corner crossing is wrapped on both axes
            // in the same step.
            if (transform.position.y > UpBound)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y - SystemHeight, 2 * WidthCenter - transform.position.z);
            }
            else if (transform.position.y < DownBound)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y + SystemHeight, 2 * WidthCenter - transform.position.z);
            }
        }
    }
}
