/*
 * Drives the player of a planet-hopping game that moves in the y-z plane. Awake publishes the
 * instance through the static SpaceObject fields. On each physics step, tablet and then keyboard
 * or pad input set the clockwise and counterClockwise flags while on a surface, and those flags
 * become forward impulses through Move and a facing through mTurned and standUp. The step then
 * sets animator flags and the material, parents the player to the closest planet when it comes
 * within range, and unparents it when it leaves, adding the velocity of the planet's path.
 * Collision callbacks keep onSurface and lastVisited current, and Update handles pausing and the G
 * reset.
 */
using UnityEngine;

public class SpacePlayer2D : MonoBehaviour 
{
	public float Speed = 5.0f;
	public float Acc = 1.0f;
	public float AccFactor = 1.2f;
	public float planetDrag = .98f;
    public bool ExpoAcc;
    public float MinSpeed = 1.0f;
	public float MaxSpeed = 10.0f;
	public float RotSpeed = 5.0f;
	public float JumpSpeed = 10.0f;
	public int OnPlanetProximity = 50;
	public float SystemBoundary = 500.0f;
	/// <summary>
	/// When set, standUp turns the player 180 degrees. Counterclockwise motion sets it and
	/// clockwise motion clears it.
	/// </summary>
	protected bool mTurned;
	public bool constantMovement = false;
	public bool CanTurn = true;
	private float yRot;
	protected bool isJumping;
	/// <summary>
	/// Latch that lets S or XboxY swap direction only once per press in constant-movement mode.
	/// </summary>
	private bool canToggle = true;
	public Planet2D closestPlanet;
	private bool clockwise = false;
	private bool counterClockwise = false;


	/// <summary>
	/// Each source remembers which of the two flags it set, so releasing it clears only that flag.
	/// </summary>
	private MoveDirection aDirection = MoveDirection.NONE;
	private MoveDirection dDirection = MoveDirection.NONE;
	private MoveDirection stickDirection = MoveDirection.NONE;
	/// <summary>
	/// Records which stick half started the current motion. While it is set, fresh stick reading is
	/// skipped until the stick leaves that half.
	/// </summary>
	private StickDirection stickLock = StickDirection.NONE;


	public Material spaceMat;
	public Material planetMat;

	/// <summary>
	/// Starts true, so the first physics step away from a planet runs the leave branch once if a
	/// closest planet is known.
	/// </summary>
	private bool inAtmo = true;

	protected bool onSurface;
	/// <summary>
	/// Base drag read from the rigidbody in Awake. Coasting multiplies it by DecelerationFactor,
	/// and moving or jumping restores it.
	/// </summary>
	private float drag = 0.5f;
	public float DecelerationFactor = 6f;
	public AudioClip jumpNoise;
    public Font lauren;
	public Planet2D lastVisited;
	private Animator mAnimator;

	/// <summary>
	/// Previous landed state, so the animator flags change only on transitions.
	/// </summary>
	private bool landed;

	public float getCurrentRot()
	{
		return yRot;
	}

	void Awake()
	{
		mAnimator = gameObject.GetComponent<Animator>();

		// A PlanetDweller instance does not replace the global player reference.
		if (!(this is PlanetDweller))
		{
			SpaceObject.Player = gameObject;
			SpaceObject.PlayerScript = this;
		}

		drag = gameObject.rigidbody.drag;

		// A factor of at least 1 keeps the coasting drag from falling below the base drag.
		if (DecelerationFactor < 1f)
			DecelerationFactor = 1f;
	}

	void OnDestroy()
	{
		SpaceObject.Player = null;
		SpaceObject.PlayerScript = null;
	}

	void Update () 
	{
		//Pause the game
		if (Input.GetButtonDown("XboxStart") || Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			// Only the values exactly 1 and 0 are toggled, and any other time scale is left as it
			// is.
			if (Time.timeScale == 1)
				Time.timeScale = 0;
			else if (Time.timeScale == 0)
				Time.timeScale = 1;
		} 

		if (Input.GetKeyDown (KeyCode.G))
		{
			ResetToLastPlanet();
		}

	}

	void FixedUpdate()
	{
		handleTabletInput();
		handleControllerInput();

		// Surface contact picks planetMat and free flight picks spaceMat on every step.
		if (OnPlanetSurface())
		{
			if (!landed)
			{
				mAnimator.SetBool("Landed", true);
			}
			landed = true;
			renderer.material = planetMat;
		}
		else
		{
			renderer.material = spaceMat;
		}

		if (OnPlanet())
		{
			standUp();

			//join planet folder as child if you land
			if (closestPlanet != null && !inAtmo)
			{
				mAnimator.SetBool("FellOff", false);
				// Arriving from space: whoop may flip the facing before the player becomes a child
				// of the planet and moves with it.
				whoop();
				transform.parent = closestPlanet.transform;
				inAtmo = true;
			}
		}
		else
		{
			if (landed)
			{
				mAnimator.SetBool("FellOff", true);
				mAnimator.SetBool("Landed", false);
				mAnimator.SetBool("Jumped", false);
			}
			landed = false;

			//if jumped off, leave planet folder
			if (closestPlanet != null && inAtmo)
			{
				// Leaving: if the parent has a PathFollower, its GetVel() times twice
				// |TimeToOrbit| is added, so a TimeToOrbit of -3 adds 6 × GetVel(). The player is
				// then unparented.
				if (transform.parent)
				{
					PathFollower path = transform.parent.gameObject.GetComponent("PathFollower") as PathFollower;
					if (path && rigidbody)
					{
						Vector3 oldVel = path.GetVel() * Mathf.Abs(path.TimeToOrbit) * 2.0f;
						rigidbody.velocity += oldVel;
						//inherit velocity
					}
					transform.parent = null;
				}

				inAtmo = false;
			}

			faceMovement();
		}
	}
	
	/// <summary>
	/// Measures the angle between local forward and velocity through the arccosine of their dot
	/// product. Above 90 degrees, the player arrived moving backwards, so mTurned flips. A zero
	/// velocity normalizes to zero, gives a dot of 0 and an angle of exactly 90, so nothing flips.
	/// </summary>
	void whoop()
	{
		Vector3 forward = transform.TransformDirection(Vector3.forward);
		Vector3 otherVel = rigidbody.velocity;
		forward.Normalize();
		otherVel.Normalize();
		float dotp = Mathf.Acos(Vector3.Dot(forward, otherVel));
		dotp *= Mathf.Rad2Deg;
		if (dotp > 90)
		{
			mTurned = !mTurned;
		}
	}

	private void handleTabletInput()
	{
		// Tablet input applies only on a surface, and every surface step through here asks Move
		// for a forward impulse whatever else is pressed.
		if (!onSurface)
			return;

		if (TabletInput.Jump())
		{
			Jump();
		}
		else
		{
			isJumping = false;
		}

		if (TabletInput.Switch())
		{
			mTurned = !mTurned;
		}
		
		Move(new Vector3(0, 0, 1));
	}

	private void handleControllerInput()
	{
		Vector3 dir = Vector3.zero;
		
		if (Input.GetKey(KeyCode.Escape) || Input.GetButton("XboxBack"))
		{
            // Lowers the stored LastLevel by one, with a floor of 0, before returning to the menu.
            int lastLvl = PlayerPrefs.GetInt(MenuGUI.LastLevel, 0) - 1;

            if (lastLvl < 0) lastLvl = 0;
			PlayerPrefs.SetInt(MenuGUI.LastLevel, lastLvl);
            Application.LoadLevel("MainMenu");
		} 

		if (Input.GetKey(KeyCode.R))
		{
			Application.LoadLevel(Application.loadedLevelName); // restart the current level
		}

		if (Input.GetKeyDown(KeyCode.Q))
		{

		}

		if (Input.GetKeyUp(KeyCode.Q))
		{
		}

		// All direction handling, drag control and jumping below take effect only while touching a
		// planet.
		if (OnPlanetSurface())
		{
			if (!constantMovement)
			{
				// D means clockwise when the player is at or above the planet centre, and A means
				// clockwise at or below it. At exactly the centre's height, both keys give
				// clockwise.
				if (Input.GetKeyDown(KeyCode.D))
				{
					if (transform.position.y >= closestPlanet.transform.position.y)
					{
						clockwise = true;
						dDirection = MoveDirection.CW;
					}
					else
					{
						counterClockwise = true;
						dDirection = MoveDirection.CCW;
					}
					// Locking RIGHT skips the stick evaluation below while D drives the motion.
					stickLock = StickDirection.RIGHT;
				}
				if (Input.GetKeyDown(KeyCode.A))
				{
					if (transform.position.y <= closestPlanet.transform.position.y)
					{
						clockwise = true;
						aDirection = MoveDirection.CW;
					}
					else
					{
						counterClockwise = true;
						aDirection = MoveDirection.CCW;
					}
				}

				if (Input.GetKeyUp(KeyCode.D))
				{
					switch(dDirection)
					{
					case MoveDirection.CW:
						clockwise = false;
						break;

					case MoveDirection.CCW:
						counterClockwise = false;
						break;
					}
					dDirection = MoveDirection.NONE;
				}

				if (Input.GetKeyUp(KeyCode.A))
				{
					switch(aDirection)
					{
					case MoveDirection.CW:
						clockwise = false;
						break;
						
					case MoveDirection.CCW:
						counterClockwise = false;
						break;
					}
					aDirection = MoveDirection.NONE;
				}

				// With no key held and the stick centred, all direction state clears; dDirection
				// alone is left as it is.
				if (!Input.GetKey(KeyCode.A) && !Input.GetKey(KeyCode.D) && Input.GetAxis("XboxLeftAnalogHorizontal") == 0 && Input.GetAxis("XboxLeftAnalogVertical") == 0)
				{
					clockwise = false;
					counterClockwise = false;
					stickDirection = MoveDirection.NONE;
					stickLock = StickDirection.NONE;
					aDirection = MoveDirection.NONE;
				}


				// The stick's dominant axis decides. Horizontal pushes compare y with the planet
				// like A and D, vertical pushes compare z, and a push with equal axis magnitudes
				// sets nothing.
				if (stickLock == StickDirection.NONE)
				{
					if (Mathf.Abs(Input.GetAxis("XboxLeftAnalogHorizontal")) > Mathf.Abs(Input.GetAxis("XboxLeftAnalogVertical")))
					{
						if (Input.GetAxis("XboxLeftAnalogHorizontal") > 0) //right
						{
							if (transform.position.y >= closestPlanet.transform.position.y)
							{
								clockwise = true;
								stickDirection = MoveDirection.CW;
							}
							else
							{
								counterClockwise = true;
								stickDirection = MoveDirection.CCW;
							} 
							
							stickLock = StickDirection.RIGHT;
						}
						
						if (Input.GetAxis("XboxLeftAnalogHorizontal") < 0) //Left
						{
							if (transform.position.y <= closestPlanet.transform.position.y)
							{
								clockwise = true;
								stickDirection = MoveDirection.CW;
							}
							else
							{
								counterClockwise = true;
								stickDirection = MoveDirection.CCW;
							} 
							
							stickLock = StickDirection.LEFT;
						}
					}
					
					if (Mathf.Abs(Input.GetAxis("XboxLeftAnalogHorizontal")) < Mathf.Abs(Input.GetAxis("XboxLeftAnalogVertical")))
					{
						if (Input.GetAxis("XboxLeftAnalogVertical") > 0) //UP
						{
							if (transform.position.z <= closestPlanet.transform.position.z)
							{
								clockwise = true;
								stickDirection = MoveDirection.CW;
							}
							else
							{
								counterClockwise = true;
								stickDirection = MoveDirection.CCW;
							}
							stickLock = StickDirection.UP;
						}
						
						if (Input.GetAxis("XboxLeftAnalogVertical") < 0) //Down
						{
							if (transform.position.z >= closestPlanet.transform.position.z)
							{
								clockwise = true;
								stickDirection = MoveDirection.CW;
							}
							else
							{
								counterClockwise = true;
								stickDirection = MoveDirection.CCW;
							} 
							stickLock = StickDirection.DOWN;
						}
					}
				}
				else
				{
					// A locked push is released when the stick crosses to the opposite sign or the
					// other axis becomes dominant. Only the flag that stickDirection set is
					// cleared.
					if (stickLock == StickDirection.LEFT)
					{
						if (Input.GetAxis("XboxLeftAnalogHorizontal") >= 0 || (Mathf.Abs(Input.GetAxis("XboxLeftAnalogHorizontal")) < Mathf.Abs(Input.GetAxis("XboxLeftAnalogVertical"))))
						{
							switch(stickDirection)
							{
							case MoveDirection.CW:
								clockwise = false;
								break;

							case MoveDirection.CCW:
								counterClockwise = false;
								break;
							}
							stickDirection = MoveDirection.NONE;
							stickLock = StickDirection.NONE;
						}
					}
					
					if (stickLock == StickDirection.RIGHT)
					{
						if (Input.GetAxis("XboxLeftAnalogHorizontal") <= 0 || (Mathf.Abs(Input.GetAxis("XboxLeftAnalogHorizontal")) < Mathf.Abs(Input.GetAxis("XboxLeftAnalogVertical"))))
						{
							switch(stickDirection)
							{
							case MoveDirection.CW:
								clockwise = false;
								break;
								
							case MoveDirection.CCW:
								counterClockwise = false;
								break;
							}
							stickDirection = MoveDirection.NONE;
							stickLock = StickDirection.NONE;
						}
					}
					
					if (stickLock == StickDirection.DOWN)
					{
						if (Input.GetAxis("XboxLeftAnalogVertical") >= 0 || (Mathf.Abs(Input.GetAxis("XboxLeftAnalogHorizontal")) > Mathf.Abs(Input.GetAxis("XboxLeftAnalogVertical"))))
						{
							switch(stickDirection)
							{
							case MoveDirection.CW:
								clockwise = false;
								break;
							
							case MoveDirection.CCW:
								counterClockwise = false;
								break;
							}
							stickDirection = MoveDirection.NONE;
							stickLock = StickDirection.NONE;
						}
					}
					
					if (stickLock == StickDirection.UP)
					{
						if(Input.GetAxis("XboxLeftAnalogVertical") <= 0 || (Mathf.Abs(Input.GetAxis("XboxLeftAnalogHorizontal")) > Mathf.Abs(Input.GetAxis("XboxLeftAnalogVertical"))))
						{
							switch(stickDirection)
							{
							case MoveDirection.CW:
								clockwise = false;
								break;
							
							case MoveDirection.CCW:
								counterClockwise = false;
								break;
							}
							stickDirection = MoveDirection.NONE;
							stickLock = StickDirection.NONE;
						}
					}
				}

            
			}
			else
			{
				// In constant-movement mode the player keeps circling, and S or XboxY swaps
				// clockwise and counterclockwise. The swap is re-armed only when both are
				// released.
				Debug.DrawRay(transform.position, transform.forward*10f,Color.blue);
				if (Input.GetKey(KeyCode.S) || Input.GetButton("XboxY"))
				{
					if (canToggle)
					{
						if (clockwise)
						{
							clockwise = false;
							counterClockwise = true;
						}
						else
						{
							clockwise = true;
							counterClockwise = false;
						}
						canToggle = false;
					}
				}
				if (!Input.GetKey(KeyCode.S) && !Input.GetButton("XboxY") && !canToggle)
				{
					canToggle = true;
				}
			}
			// Any active direction restores the base drag and queues a forward thrust along local
			// z.
			if (clockwise || counterClockwise)
			{
				rigidbody.drag = drag;
				dir.z ++; //move forward when turning
			}

			// Clockwise takes priority when both flags are set. The flag decides mTurned, and
			// standUp uses mTurned to face the way of travel.
			if (clockwise)
			{
				if (mTurned)
				{
					mTurned = false;
				}
			}
			else if (counterClockwise)
			{
				if (!mTurned)
				{
					mTurned = true;
				}
			}
            else if(!isJumping)
            {
                // Coasting without a jump: above Speed the drag is multiplied, for example 0.5 × 6
                // = 3, and at or below Speed the base drag returns.
                if (rigidbody.velocity.magnitude > Speed)
                {
                    rigidbody.drag = drag * DecelerationFactor;
                }
                else
                {
                    rigidbody.drag = drag;
                }
            }


			// A zero dir normalizes to zero, so a step without direction adds no thrust.
			Move(dir);


        if (rigidbody.velocity.y == 0)
        {
            isJumping = false;
        }

        if (Input.GetKey(KeyCode.Space) || Input.GetButton("XboxRB") || Input.GetButton("XboxA"))
        {
            Jump();

        }
        else
        {
            isJumping = false;
        }
		}
	}
	#region movement

	/// <summary>
	/// Sets a direction flag from the side of the planet the player is on and from where posun, the
	/// point 10 units ahead, lies. Above the centre, a posun with greater z gives clockwise, and
	/// below it gives counterclockwise. Exactly aligned cases set nothing, and the opposite flag is
	/// never cleared.
	/// </summary>
	protected void setInitialDirection()
	{

		Vector3 posun = transform.position + transform.forward*10f;
		if (transform.position.y> closestPlanet.transform.position.y)
		{
			if (posun.z>transform.position.z)clockwise = true;
			else if (posun.z<transform.position.z)counterClockwise = true;
			else
			{
			}
		}
		else if (transform.position.y< closestPlanet.transform.position.y)
		{
			if (posun.z>transform.position.z)counterClockwise = true;
			else if (posun.z<transform.position.z)clockwise = true;
			else
			{
			}
		}
		else if (transform.position.z>closestPlanet.transform.position.z)
		{
			if (posun.y< transform.position.y)clockwise = true;
			else if (posun.y> transform.position.y)counterClockwise = true;
			else
			{
				
			}
			
		}
		else if (transform.position.z< closestPlanet.transform.position.z)
		{
			if (posun.y< transform.position.y)counterClockwise = true;
			else if (posun.y> transform.position.y)clockwise = true;
			else
			{
				
			}
			
		}
		else 
		{
			
		}
	}

	/// <summary>
	/// Normalizing makes the thrust exactly Speed in local space, and it is added only while speed
	/// is below 20 times Speed.
	/// </summary>
	protected void Move(Vector3 vel)
	{
		vel.Normalize();
		vel *= Speed;
		
		if (Mathf.Abs(rigidbody.velocity.magnitude) < Speed * 20)
		{
			rigidbody.AddRelativeForce(vel, ForceMode.Impulse);
		}
	}

	/// <summary>
	/// The impulse and sound happen once until isJumping is cleared, either by releasing the jump
	/// input or by a vertical velocity of exactly zero. Restoring the base drag keeps the coasting
	/// drag from damping the jump.
	/// </summary>
	protected void Jump()
	{
		if (!isJumping)
		{
			mAnimator.SetBool("Jumped", true);
			rigidbody.drag = drag;
			// The impulse is along local y. On a planet, standUp points local y away from the
			// surface.
			rigidbody.AddRelativeForce(new Vector3(0, JumpSpeed, 0), ForceMode.Impulse);
			if (jumpNoise)
				audio.PlayOneShot(jumpNoise);

		}
		isJumping = true;
	}

	protected void standUp()
	{
		// Forward is aimed at the planet centre and then tilted so local up points outward, and
		// yRot is added. The XOR turns the player 180 degrees when it is on the far-z side with
		// mTurned false, or on the near side with mTurned true.
		transform.LookAt(closestPlanet.transform.position);
		transform.Rotate(-90, 0, 0, Space.Self);
		transform.Rotate(0, yRot, 0, Space.Self);

		// inverse up check. 
		if  (transform.position.z > closestPlanet.transform.position.z ^ mTurned)
			transform.Rotate(0, 180, 0, Space.Self);
	}
	#endregion

	private void faceMovement()
	{
		Vector3 newDir = rigidbody.velocity;

		// LookRotation of a zero vector would reset the rotation, so a player at rest keeps it.
		if (newDir != Vector3.zero)
		{
			transform.rotation = Quaternion.LookRotation(newDir);
		}
	}
	


	public bool OnPlanet()
	{
		if (closestPlanet != null)
		{
			// This treats half the x scale as the radius. With a scale of 100, a player 70 from
			// the centre is |70-50| = 20 away and counts as on the planet at a proximity of 50.
			float dist = Mathf.Abs((closestPlanet.transform.position - transform.position).magnitude - (closestPlanet.transform.lossyScale.x / 2));

			if (dist < OnPlanetProximity)
			{
				return true;
			}
		}

		return false;
	}

	public bool OnPlanetSurface()
	{
		if (closestPlanet != null)
		{
			// Collision-driven contact counts only while a closest planet is known.
			return onSurface;
		}
		return false;
	}

	public bool NearPlanet ()
	{
		if (closestPlanet != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The first planet is taken at once. A different planet replaces it only with strictly greater
	/// ActiveGravity, and the field is never cleared here.
	/// </summary>
	public void SetGravityUpdate(Planet2D planet)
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

	/// <summary>
	/// The player is placed at a random point of the last visited planet's surface, half its z scale
	/// plus 1 from the centre as generated energy is, with zero velocity and parented to it.
	/// </summary>
	public void ResetToLastPlanet()
	{
		if (lastVisited == null)
			return;

		// Picks a random direction in the y-z plane. A planet with a z scale of 40 puts the player
		// 21 units from its centre.
		Vector3 spawnStart = new Vector3(0, (Random.value * 2) - 1, (Random.value * 2) - 1);
		spawnStart.Normalize();
		spawnStart *= lastVisited.transform.lossyScale.z/2+1;
		transform.position = lastVisited.transform.position + spawnStart;
		rigidbody.velocity = Vector3.zero;
		transform.parent = lastVisited.transform;
	}

	void OnCollisionEnter(Collision collision)
	{
		Planet2D op = collision.gameObject.GetComponent("Planet2D") as Planet2D; 
		Star star = collision.gameObject.GetComponent("Star") as Star;
		// Star derives from Planet2D, so it is excluded here to keep a star from becoming the
		// reset target.
		if (op && !star)
		{
			lastVisited = op;
			onSurface = true;
		}
	}

	void OnCollisionStay(Collision collision)
	{
		Planet2D op = collision.gameObject.GetComponent("Planet2D") as Planet2D; 
		
		if (op)
		{
			onSurface = true;
		}
	}


	void OnCollisionExit(Collision collision)
	{
		Planet2D op = collision.gameObject.GetComponent("Planet2D") as Planet2D; 
		
		if (op)
		{
			// Leaving any planet contact also stops both direction flags, so circling input ends
			// with a jump or fall.
			onSurface = false;
			clockwise = false;
			counterClockwise = false;
		}
	}
}
