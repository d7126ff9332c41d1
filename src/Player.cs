using UnityEngine;
using System;

public class Player : MonoBehaviour
{
    bool    isJumping = false;

    public bool      DelayedResponse; 
    public Camera   Cam;       

    public GameCamera getCamScript() { return CamScript; }
    private GameCamera CamScript;

    public float Speed = 5.0f;
    public float RotSpeed = 5.0f;
    public float JumpSpeed = 10.0f;
    public float GravityFactor = 30.0f;
    private static Vector3 sBaseGravity;

    void Start()
    {
        // Physics.gravity is static and outlives the scene, so it is scaled from the gravity found
        // before any Player scaled it, not once more for each Player that starts.
        if (Physics.gravity != sBaseGravity * GravityFactor)
            sBaseGravity = Physics.gravity;
        Physics.gravity = sBaseGravity * GravityFactor;
        if (Cam != null)
        {
            GameCamera camScript = Cam.gameObject.GetComponent("GameCamera") as GameCamera;
            if (camScript)
            {
                CamScript = camScript;
            }
        }
    }

    void FixedUpdate()
    {
        // Movement code.
        Vector3 dir = new Vector3(0.0f, 0.0f, 0.0f);
        Vector3 rotDir = new Vector3(0.0f, 0.0f, 0.0f);

        if (Input.GetKey(KeyCode.A))
        {
            rotDir.y -= 1.0f;
        }
        else if (Input.GetKey(KeyCode.D))
        {
            rotDir.y += 1.0f;
        }

        if (Input.GetKey(KeyCode.Q))
        {
            dir.x -= 1.0f;
        }
        else if (Input.GetKey(KeyCode.E))
        {
            dir.x += 1.0f;
        }

        if (Input.GetKey(KeyCode.W))
        {
            dir.z += 1.0f;
        }
        else if (Input.GetKey(KeyCode.S))
        {
            dir.z -= 1.0f;
        }

        dir.Normalize();
        dir *= Speed;

        rotDir.Normalize();
        rotDir *= RotSpeed;


        // Vertical speed of exactly zero is taken as being on the ground, which clears the jump
        // lock.
        if (rigidbody.velocity.y == 0)
        {
            isJumping = false;
        }
        // One impulse per press, and only on the ground: holding Space keeps isJumping true until
        // the key is released.
        if (Input.GetKey(KeyCode.Space))
        {
            if (!isJumping && rigidbody.velocity.y == 0)
            {
                this.rigidbody.AddForce(0, JumpSpeed, 0, ForceMode.Impulse);
            }
            isJumping = true;

        }
        else
        {
            isJumping = false;
        }

        


        // Thrust is added only while speed is under twenty times Speed, 100 at the default 5.
        if (Mathf.Abs(rigidbody.velocity.magnitude) < Speed * 20)
        {
            this.rigidbody.AddRelativeForce(dir, ForceMode.Impulse);
        }

        transform.Rotate(rotDir, Space.World);
    }

}
