/*
 * Spins the object steadily about Axis at a speed picked once at start.
 */
using UnityEngine;

public class Rotate : MonoBehaviour 
{
    public float DegreesPerSecond = 9;
    static System.Random rand = new System.Random();
    void Start() 
	{
		// Picks a random whole speed from 5 to 16 degrees per second. Any Max other than -1
		// replaces that speed, and the sign is then flipped with even odds.
		DegreesPerSecond = rand.Next(5, 17);
        if (Max != -1.0f)
        {
            DegreesPerSecond = Max;
        }
        if (rand.Next(0,2) != 1)
        {
            DegreesPerSecond *= -1;
        }
	}

    public Vector3 Axis = new Vector3(1, 0, 0);
    public float Max = -1;

    void Update() 
	{
		float myRotationAmount = DegreesPerSecond * Time.deltaTime;
		// Rotate the transform by the calculated amount along the correct axis
		transform.Rotate (Axis, myRotationAmount);
	}
}
