/*
 * An enemy that circles an ellipse around GuardObj plus CenterOffset in the z/y plane, darts at
 * any energy within EnergyDistance, then flies back to its moving orbit point before orbiting
 * again. Start places it on the ellipse and sets Theta. Each FixedUpdate advances the orbit point,
 * moves OrbitTarget there, chooses to chase, return or orbit, and finally pushes the player away.
 * Orbiting and Chasing hold the state: chasing clears Orbiting, and reaching the orbit point
 * restores it.
 */
using UnityEngine;

public class NewEnemy : MonoBehaviour {
	public GameObject	ForceField;
	public GameObject	OrbitTarget;
	
	public bool				PlanetGuard = true;
	public float			OrbitRotation = 0;
	public Transform		GuardObj;
	public Vector2			CenterOffset = Vector2.zero;
	public Vector2			Radius = new Vector2(100, 100);
	public bool 			CounterClockwise = false;
	public float 			TimeToOrbit = 15;
	private bool 			Orbiting = true;
	private Vector3			OrbitPos;
	
	public float	AntiGravity = 200f;
	
	public float	EnergyDistance = 20f;
	public float	ChaseSpeed = 10f;
	private bool	Chasing;
	
	public AudioClip sound;
	
	private float	Theta;
	
	// Use this for initialization
	void Start () {
		if(PlanetGuard)
		{
			initPlanetGuard();
		}
	}
	
	void initPlanetGuard()
	{
		// The inspector value is in degrees; from here on it holds radians, so 90 becomes about
		// 1.571.
		OrbitRotation = OrbitRotation*Mathf.PI/180;
		Vector2 center = new Vector2(transform.position.z, transform.position.y);
		center = getStartPoint(center);
		OrbitPos = new Vector3(0, center.y, center.x);
		transform.position = OrbitPos;
	}
	
	Vector2 getStartPoint(Vector2 initPos)
	{
		Vector2 ret = Vector2.zero;
		Vector2 c = Vector2.zero;
		if(GuardObj != null)
		{
			c = new Vector2(GuardObj.transform.position.z, GuardObj.transform.position.y);
		}
		c += CenterOffset;
		
		initPos -= c;
		
		// Atan alone only covers -π/2 to π/2, so points on the left get π added: offset (-1, 1)
		// gives Atan(-1) = -π/4, then 3π/4. An x of 0 divides to infinity, which Atan maps to
		// ±π/2.
		Theta = Mathf.Atan(initPos.y/initPos.x);
		
		if(initPos.x < 0)
		{
			Theta = Mathf.PI + Theta;
		}
		
		Theta -= OrbitRotation;
		
		ret.x = Mathf.Cos(Theta);
		
		ret.x *= Radius.x;
		ret.x += c.x;
		
		ret.y = Mathf.Sin(Theta);
		ret.y *= Radius.y;
		ret.y += c.y;
		
		// The ellipse point is rotated by OrbitRotation about the z/y origin, after the center has
		// been added.
		Vector2 temp = ret;
		ret.x = temp.x * Mathf.Cos(OrbitRotation) - temp.y * Mathf.Sin(OrbitRotation);
		ret.y = temp.x * Mathf.Sin(OrbitRotation) + temp.y * Mathf.Cos(OrbitRotation);
		
		return ret;
	}
	
	void FixedUpdate()
	{
		Vector3 pos = transform.position;
		if(PlanetGuard)
		{
			pos = UpdateOrbit();
		}
		
		OrbitPos = pos;
		// OrbitTarget follows the orbit point every step, even while the enemy is away chasing.
		OrbitTarget.transform.position = OrbitPos;
		
		GameObject energy = FindEnergy();
		
		if(energy != null)
		{
			Orbiting = false;
			Chasing = true;
			Vector3 vVel = transform.position - energy.transform.position;
			vVel.Normalize();
			vVel *= ChaseSpeed;
			
			// The enemy moves a fixed ChaseSpeed units per physics step toward the energy and
			// faces that way.
			transform.position -= vVel;
			if(vVel != Vector3.zero)
			{
				transform.rotation = Quaternion.LookRotation(-vVel);
			}
		}
		else
		{
			if(Orbiting)
			{
				Vector3 vVel = transform.position - OrbitPos;
                if (vVel != Vector3.zero)
                {
					transform.rotation = Quaternion.LookRotation(-vVel);
                }
				transform.position = OrbitPos;
			}
			
			if(Chasing)
			{
				Vector3 vVel = transform.position - OrbitPos;
				if(vVel != Vector3.zero)
				{
					transform.rotation = Quaternion.LookRotation(-vVel);
				}
				// The way back is capped at ChaseSpeed per step; within 3 units of the orbit point
				// the enemy resumes orbiting with its rotation reset.
				if(vVel.magnitude > ChaseSpeed)
				{
					vVel.Normalize();
					vVel *= ChaseSpeed;
				}
				transform.position -= vVel;
				
				if(Vector3.Distance(transform.position, OrbitPos) <= 3)
				{
					Chasing = false;
					Orbiting = true;
					transform.rotation = Quaternion.identity;
				}
			}
		}
		ApplyAntiGravity();
	}
	
	GameObject FindEnergy()
	{
		GameObject ret = null;
		
		float d = EnergyDistance;
		
		foreach(Energy energy in SpaceObject.Energies)
		{
			float distHere = Vector3.Distance(transform.position, energy.transform.position);
			// This keeps the closest energy within EnergyDistance; because of <=, the later entry
			// wins a tie, and null means none is in range.
			if(distHere <= d)
			{
				ret = energy.gameObject;
				d = distHere;
			}
		}
		
		return ret;
	}
	
	void ApplyAntiGravity()
	{
		float dist;
		Vector3 vForce = SpaceObject.CalcGrav(this.gameObject, SpaceObject.Player, AntiGravity, out dist);
		
		if(vForce.magnitude > 0)
		{
			// The force field shows only when the push exceeds a quarter of AntiGravity; it is
			// scaled to half the distance to the player, and its sound starts as it turns on.
			if(vForce.magnitude > AntiGravity/4)
			{	
				if(!ForceField.activeSelf)
					audio.PlayOneShot(sound);
				ForceField.SetActive(true);
				ForceField.transform.localScale = new Vector3(Vector3.Distance(transform.position, SpaceObject.Player.transform.position)/2, Vector3.Distance(transform.position, SpaceObject.Player.transform.position)/2, Vector3.Distance(transform.position, SpaceObject.Player.transform.position)/2);
			}
			else
			{
				ForceField.SetActive(false);
				audio.Stop();
			}
			// The returned vector is negated and applied to the player's rigidbody as an
			// acceleration.
			SpaceObject.Player.rigidbody.AddForce(-vForce, ForceMode.Acceleration);
		}
		else
		{
			ForceField.SetActive(false);
			audio.Stop();
		}
	}
	
	Vector3 UpdateOrbit()
	{
		Vector3 vPos = OrbitPos;
		
		Vector2 temp = Vector2.zero;
		Vector2 c = Vector2.zero;
		if(GuardObj != null)
		{
			c = new Vector2(GuardObj.transform.position.z, GuardObj.transform.position.y);
		}
		c += CenterOffset;
		// The position comes from Theta before it advances, so each step returns the point for the
		// previous angle.
		temp.x = Mathf.Cos(Theta);
		
		temp.x *= Radius.x;
		temp.x += c.x;
		
		temp.y = Mathf.Sin(Theta);
		temp.y *= Radius.y;
		temp.y += c.y;
		
		Vector2 temp2 = temp;
		temp.x = temp2.x * Mathf.Cos(OrbitRotation) - temp2.y * Mathf.Sin(OrbitRotation);
		temp.y = temp2.x * Mathf.Sin(OrbitRotation) + temp2.y * Mathf.Cos(OrbitRotation);
		
		if(!CounterClockwise)
		{
			// Theta advances 2π per TimeToOrbit seconds: at 15 seconds and a 0.02 step that is
			// about 0.0084 radians, kept within 0 to 2π.
			Theta += (2 * Mathf.PI) / TimeToOrbit * Time.deltaTime;
			
			if(Theta >= 2 * Mathf.PI)
				Theta -= 2 * Mathf.PI;
		}
		else
		{
			Theta -= (2 * Mathf.PI) / TimeToOrbit * Time.deltaTime;
			
			if(Theta <= 0)
				Theta += 2 * Mathf.PI;
		}
		
		vPos = new Vector3(0, temp.y, temp.x);
		
		return vPos;
	}
}
