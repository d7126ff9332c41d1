/*
 * Each physics step, records this object's displacement in the z–y plane, with z stored as x.
 */
using UnityEngine;

public class VelocityReader : MonoBehaviour
{
    public Vector2 Velocity;

    Vector2 lastPos;
    void Start()
    {
        lastPos = new Vector2(transform.position.z, transform.position.y);
    }

    void FixedUpdate()
    {
        Vector2 currentPos = new Vector2(transform.position.z, transform.position.y);
        // Distance per step, not per second.
        Velocity = currentPos - lastPos;
        lastPos = currentPos;
    }
}
