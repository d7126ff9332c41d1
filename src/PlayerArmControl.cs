/*
 * Turns the arm toward the tablet aim direction within the z–y plane; with no aim it keeps its
 * last facing.
 */
using UnityEngine;

public class PlayerArmControl : MonoBehaviour {

    
    void FixedUpdate()
    {
        AimObj aim = TabletInput.Aim();
        if (aim.dir.sqrMagnitude > 0f)
        {
            Vector3 target = new Vector3(0, aim.dir.y, aim.dir.x) + transform.position;
            target.x = 0;
            transform.LookAt(target);
        }
    }
}
