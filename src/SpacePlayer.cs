/*
 * Turns keyboard input into rigidbody impulses and orientation on every physics step. A and D add
 * to a yaw angle, W and S push a relative impulse scaled by Speed, Space jumps, the plus and minus
 * keys change Speed within its limits, and C stops the body. After input, the player is aimed at
 * the closest planet when near its surface and otherwise faces its velocity. Other code calls
 * SetGravityUpdate to choose which planet counts as closest.
 */
using UnityEngine;

public class SpacePlayer : MonoBehaviour 
{
	public float Speed = 5.0f;
	public float Acc = 1.0f;
	public float MinSpeed = 1.0f;
	public float MaxSpeed = 20.0f;
	public float RotSpeed = 5.0f;
	public float JumpSpeed = 10.0f;
	public int OnPlanetProximity = 50;
	public bool CanTurn = true;
	/// <summary>
	/// Yaw in degrees that standUp adds after the surface alignment; A and D change it and it is
	/// never wrapped.
	/// </summary>
	private float yRot;
	private bool isJumping;
	public Planet closestPlanet;

	public float getCurrentRot()
	{
		return yRot;
	}

	void Start () 
	{

	}
	
	void FixedUpdate () 
	{
		handleControllerInput();
	}

	void handleControllerInput()
	{
		Vector3 dir = new Vector3(0, 0, 0);
		Vector3 dirRot = new Vector3(0, 0, 0);

		if (CanTurn)
		{
			if (Input.GetKey(KeyCode.A))
			{
				dirRot.y --;
			}
			else if (Input.GetKey(KeyCode.D))
			{
				dirRot.y++;
			}

			if (Input.GetKey(KeyCode.Q))
			{

			}
			else if (Input.GetKey(KeyCode.E))
			{

			}

			// Normalize leaves a zero vector at zero and makes any other a unit vector, so holding
			// A adds exactly -RotSpeed (for example -5 degrees) per fixed step.
			dirRot.Normalize();
			dirRot *= RotSpeed;

			yRot += dirRot.y;
		}

		if (Input.GetKey(KeyCode.W))
		{
			dir.z ++;
		}
		else	if (Input.GetKey(KeyCode.S))
		{
			dir.z --;
		}

		dir.Normalize();
		dir *= Speed;

		// Holding Space only jumps again after vertical velocity is exactly zero; releasing Space
		// also re-arms the jump.
		if (rigidbody.velocity.y == 0)
		{
			isJumping = false;
		}

		if (Input.GetKey(KeyCode.Space))
		{
			if (!isJumping)
				rigidbody.AddRelativeForce(new Vector3(0, JumpSpeed, 0), ForceMode.Impulse);
			isJumping = true;
		}
		else
		{
			isJumping = false;
		}

		// Thrust stops once speed reaches 20 times Speed, for example 100 at the default Speed of
		// 5.
		if (Mathf.Abs(rigidbody.velocity.magnitude) < Speed * 20)
		{
			rigidbody.AddRelativeForce(dir, ForceMode.Impulse);
		}

		if (Input.GetKey(KeyCode.Equals) || Input.GetKey(KeyCode.KeypadPlus))
		{
			Speed += Acc;
			if (Speed > MaxSpeed)
				Speed = MaxSpeed;
		}
		else if (Input.GetKey(KeyCode.Minus) || Input.GetKey(KeyCode.KeypadMinus))
		{
			Speed -= Acc;
			if (Speed < MinSpeed)
				Speed = MinSpeed;
		}

		if (Input.GetKey(KeyCode.C))
		{
			gameObject.rigidbody.velocity = new Vector3(0, 0, 0);
		}

		if (OnPlanet())
			standUp();
		else
			faceMovement();
	}

	void standUp()
	{
		// LookAt points local forward at the planet centre, and the -90 degree turn about local x
		// then points local up away from the planet.
		transform.LookAt(new Vector3(closestPlanet.transform.position.x, closestPlanet.transform.position.y, closestPlanet.transform.position.z));
		transform.Rotate(-90, 0, 0, Space.Self);
		transform.Rotate(0, yRot, 0, Space.Self);

		if (transform.position.z > closestPlanet.transform.position.z)
			transform.Rotate(0, 180, 0, Space.Self);
	}

	void faceMovement()
	{
		Vector3 newDir = rigidbody.velocity;
		if (newDir != Vector3.zero)
			transform.rotation = Quaternion.LookRotation(newDir);
	}
	


	public bool OnPlanet()
	{
		if (closestPlanet != null)
		{
			// This treats half the x scale as the radius, and the absolute value counts points
			// inside as well. For a planet of scale 100 with the player 120 from its centre, the
			// distance is |120-50| = 70, which is not on the planet at the default proximity of
			// 50.
			float dist = Mathf.Abs((closestPlanet.transform.position - transform.position).magnitude - (closestPlanet.transform.lossyScale.x / 2));

			if (dist < OnPlanetProximity)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The first planet is taken at once. A different planet replaces it only when its
	/// ActiveGravity is strictly greater, so a tie keeps the current one.
	/// </summary>
	public void SetGravityUpdate(Planet planet)
	{
		if (closestPlanet == null)
		{
			closestPlanet = planet;
		}
		else if (closestPlanet != planet)
		{
			if (closestPlanet.ActiveGravity < planet.ActiveGravity)
				closestPlanet = planet;
		}
	}
}
