/*
 * Drives an enemy that wanders between nearby planets and switches to chasing energy pickups,
 * which it pulls in and destroys on contact. Start aims it at the closest planet. Update runs a
 * two-state machine that picks a target, pushes the rigidbody toward it, sets the material and
 * turns the hunter to face its velocity. OnCollisionEnter sets collisionOverride, which the idle
 * branch reads as having reached its target planet.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnergyHunter : MonoBehaviour {
	private GameObject target;
	private HunterState state;
	public Material IdleMat;
	public Material ChaseMat;
	public float MoveSpeed = 2;
	public float ChaseFactor = 3;
	public float EnergyGravity = 100;
	public float MaxDetect = 200;
	private bool collisionOverride;
	/// <summary>
	/// The planets reached most recently, oldest first. The idle search skips them, and the list is
	/// emptied when a chase starts.
	/// </summary>
	List<GameObject> latestPlanets = new List<GameObject>();
	public int PlanetBuffer = 3;
	public float ArriveDistance = 10;

	// Use this for initialization
	void Start () {
		if(target == null){
			float dist = float.PositiveInfinity;
			float nd;
			// Ties go to the later planet because the test is <=. With no planets the target stays
			// null.
			foreach(Planet2D p in SpaceObject.Planets){
				nd = Vector3.Distance(transform.position,p.gameObject.transform.position);
				if(nd <= dist){
					target = p.gameObject;
					dist = nd;
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {

		if(state == HunterState.ECHASE){
			bool foundNew = false;
			float dist = MaxDetect;
			float nd,gforce;
			foreach(Energy e in SpaceObject.Energies){
				nd = (e.transform.position-transform.position).magnitude;
				// With the default EnergyGravity of 100 this is 10000/nd², which is above 0.5 only
				// below about 141 units, so only nearby energy is pulled.
				gforce = 100*(EnergyGravity/(nd*nd));

				if(gforce > 0.5){
					// This vector points from the energy toward the hunter, so the acceleration
					// draws pickups in.
					Vector3 grav = transform.position;
					grav -= e.transform.position;
					grav.Normalize();
					grav *= gforce;

					if(e.rigidbody){
						e.rigidbody.AddForce(grav,ForceMode.Acceleration);
					}
				}
			}

			foreach(Energy e in SpaceObject.Energies){
				nd = Vector3.Distance(transform.position,e.transform.position);
				if(nd <= dist){
					target = e.gameObject;
					dist = nd;
					foundNew = true;
				}
			}

			if(!foundNew){
				target = null;
				state = HunterState.IDLE;
			}
		}else if(state == HunterState.IDLE){
			foreach(Energy e in SpaceObject.Energies){
				if(Vector3.Distance(transform.position,e.transform.position) <= MaxDetect){
					state = HunterState.ECHASE;
					target = null;
					latestPlanets.Clear();
					// Returning skips movement, material and facing for this frame, so the chase
					// begins on the next Update.
					return;
				}
			}
		
			// Planets 1000 or more units away are never chosen; the previous target is kept if
			// every planet is far or recently visited, and with none the hunter waits.
			float smallest = 1000;
			float nd;
			foreach(Planet2D p in SpaceObject.Planets){
				nd = Vector3.Distance(transform.position,p.transform.position);
				if(nd <= smallest){
					bool isOk = true;
					foreach(GameObject g in latestPlanets){
						if(g == p.gameObject){
							isOk = false;
							break;
						}
					}

					if(isOk){
						target = p.gameObject;
						smallest = nd;
					}
				}
			}

			if(target != null && (Vector3.Distance(transform.position,target.transform.position) < ArriveDistance || collisionOverride)){
				collisionOverride = false;
				// If no other planet qualifies on the next frame, the same target stays and is
				// added again, so the list can hold duplicates. Once the list passes PlanetBuffer,
				// the oldest entry is dropped.
				latestPlanets.Add(target);
				if(latestPlanets.Count > PlanetBuffer){
					latestPlanets.RemoveAt(0);
				}
			}
		}

		if(target != null){

			Vector3 moveForce = target.transform.position - transform.position;
			moveForce.Normalize();
			moveForce *= MoveSpeed;
			if(state == HunterState.ECHASE){
				// With the defaults this is an impulse of 6 per frame while chasing, against 2
				// while idle.
				moveForce *= ChaseFactor;
			}

			rigidbody.AddForce(moveForce,ForceMode.Impulse);
		}

		setMaterial();
		faceMovement();
	}

	void setMaterial(){
		switch(state){
			case HunterState.IDLE:
				renderer.material = IdleMat;
				break;
			case HunterState.ECHASE:
				renderer.material = ChaseMat;
				break;
		}
	}

	void OnCollisionEnter(Collision collision) {
		// Any energy that is touched is destroyed, whatever the state.
		Energy e = collision.gameObject.GetComponent("Energy") as Energy;
		if(e){
		 	Destroy(e.gameObject);
		}

		// This flag is read and cleared only by the idle arrival check in Update.
		if(target != null && state == HunterState.IDLE && collision.gameObject == target){
			collisionOverride = true;
		}
	}

	void faceMovement(){

		// LookRotation on a zero velocity gives the identity rotation and logs a warning, so a
		// hunter at rest keeps its rotation.
		Vector3 dir = rigidbody.velocity;

		if(dir != Vector3.zero){
		transform.rotation = Quaternion.LookRotation(dir);
		}
	}
}
