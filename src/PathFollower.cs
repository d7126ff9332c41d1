/*
 * Moves its object each physics step either around a rotated ellipse or along the Path node list,
 * depending on EllipticalPath. An optional Condition component gates the movement. If Go starts
 * true, the condition is disabled and never read; otherwise FixedUpdate copies its isMet result
 * into Go. The displacement of each step is kept in Vel and returned by GetVel.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFollower : MonoBehaviour {
	public 	string				LINEARPATH		= "-------";
	public 	List<Vector3>		Path			= new List<Vector3>();
	public 	bool				Loop			= true;
	/// <summary>
	/// Path mode walks from mPrevNode, which starts at 0, toward mTargetNode; mNodeDist is the
	/// length of the current segment, and 0 stops path movement.
	/// </summary>
	private int 				mTargetNode		= 1;
			int 				mPrevNode;
			float				mNodeDist;
	
	
	public 	string				ELLIPTICALPATH	= "-------";
	public 	bool 				EllipticalPath	= true;
	private Vector3				Vel				= Vector3.zero;
	
	public 	Transform	CenterObj;
	public 	float 		OrbitRotation		= 0;
	public	Vector2		CenterOffset		= Vector2.zero;
	public 	Vector2		Radius				= new Vector2(100, 100);
	public 	GameObject	OrbitSizeAnchor;
			float		InitAnchorSize;
			Vector2		InitRadius;
	public 	float 		TimeToOrbit 		= 15;
	private float 		Theta;
	
	private Condition 	GoCondition;
	public 	bool 		Go = true;
	
	// Use this for initialization
	void Start () {
		GoCondition = gameObject.GetComponent("Condition") as Condition;
		if(GoCondition && Go)
			GoCondition.enabled = false;
		
		if(EllipticalPath)
		{
			initEllipse();
		}
		else
		{
			initPath();
		}
	}
	
	void initEllipse()
	{
		OrbitRotation = OrbitRotation*Mathf.PI/180;
		
		// With an anchor, its starting z scale and Radius are recorded so the ellipse can later
		// grow with the anchor.
		if(OrbitSizeAnchor)
		{
			InitAnchorSize = OrbitSizeAnchor.transform.localScale.z;
			InitRadius = Radius;	
		}
		
		Vector2 initPos = new Vector2(transform.position.z, transform.position.y);
		initPos = getStartPoint(initPos);
		
		transform.position = new Vector3(0, initPos.y, initPos.x);
	}
	
	void initPath()
	{
		if(Path.Count <= 0)
		{
			mTargetNode = 0;
			mNodeDist = 0;
		}
		else
		{
			// A non-empty Path needs at least two nodes, since node 1 is read as the first target.
			transform.position = Path[mPrevNode];
			mNodeDist = (Path[mTargetNode] - Path[mPrevNode]).magnitude;
		}
	}
	
	Vector2 getStartPoint(Vector2 initPos)
	{
		Vector2 ret = Vector2.zero;
		Vector2 c = Vector2.zero;
		if(CenterObj != null)
		{
			c = new Vector2(CenterObj.transform.position.z, CenterObj.transform.position.y);
		}
		c += CenterOffset;
		
		initPos -= c;
		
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
		
		Vector2 temp = ret;
		ret.x = temp.x * Mathf.Cos(OrbitRotation) - temp.y * Mathf.Sin(OrbitRotation);
		ret.y = temp.x * Mathf.Sin(OrbitRotation) + temp.y * Mathf.Cos(OrbitRotation);
		
		return ret;
	}
	
	public Vector3 GetVel()
	{
		return Vel;
	}
	
	void FixedUpdate()
	{
		if(GoCondition && GoCondition.enabled)
		{
			Go = GoCondition.isMet();
		}
		
		Vector3 newPos = transform.position;
		if(Go)
		{
			if(EllipticalPath)
			{
				newPos = UpdateEllipse();
			}
			else if(mNodeDist > 0)
			{
				newPos = UpdatePath();
			}
		}
		// Vel is this step's displacement, and it is zero while Go is false or after path movement
		// has ended.
		Vel = newPos - transform.position;
		transform.position = newPos;
	}
	
	Vector3 UpdateEllipse()
	{
		Vector3 vPos = transform.position;
		
		if(OrbitSizeAnchor)
		{
			// Both radii grow by the anchor's change in z scale: InitRadius (100, 60) with the
			// scale going from 1 to 3 gives (102, 62).
			Radius.x = InitRadius.x + (OrbitSizeAnchor.transform.localScale.z - InitAnchorSize);
			Radius.y = InitRadius.y + (OrbitSizeAnchor.transform.localScale.z - InitAnchorSize);
		}
		
		Vector2 temp = Vector2.zero;
		Vector2 c = Vector2.zero;
		if(CenterObj != null)
		{
			c = new Vector2(CenterObj.transform.position.z, CenterObj.transform.position.y);
		}
		c += CenterOffset;
		temp.x = Mathf.Cos(Theta);
		
		temp.x *= Radius.x;
		temp.x += c.x;
		
		temp.y = Mathf.Sin(Theta);
		temp.y *= Radius.y;
		temp.y += c.y;
		
		Vector2 temp2 = temp;
		temp.x = temp2.x * Mathf.Cos(OrbitRotation) - temp2.y * Mathf.Sin(OrbitRotation);
		temp.y = temp2.x * Mathf.Sin(OrbitRotation) + temp2.y * Mathf.Cos(OrbitRotation);
		
		// Theta only increases here, rising 2π per TimeToOrbit seconds and wrapping at 2π.
		Theta += (2 * Mathf.PI) / TimeToOrbit * Time.deltaTime;
		
		if(Theta >= 2 * Mathf.PI)
			Theta -= 2 * Mathf.PI;
		
		
		vPos = new Vector3(0, temp.y, temp.x);
		
		return vPos;
	}
	
	Vector3 UpdatePath()
	{
		Vector3 pos = transform.position;
		
		Vector3 vec = Path[mTargetNode] - transform.position;
		vec.Normalize();
		// Speed is the segment length divided by TimeToOrbit, so every segment takes TimeToOrbit
		// seconds: 30 units over 15 seconds is 2 units per second.
		float vel = mNodeDist / TimeToOrbit * Time.deltaTime;
		
		pos += vec * vel;
		
		float nodeDist = (pos - Path[mPrevNode]).magnitude;
		
		// Once the position is past the segment length from the previous node, it snaps to the
		// target so no overshoot carries over.
		if(nodeDist >= mNodeDist)
		{
			pos = Path[mTargetNode];
			mPrevNode = mTargetNode;
			mTargetNode++;
			
			if(mTargetNode >= Path.Count)
			{
				// At the end, a looping path heads back to the first node and goes round again; any
				// other path stops on its last node.
				mTargetNode = 0;
				if(Loop)
				{
					mNodeDist = (Path[mTargetNode] - Path[mPrevNode]).magnitude;
				}
				else
				{
					mNodeDist = 0;
				}
			}
			else
			{
				mNodeDist = (Path[mTargetNode] - Path[mPrevNode]).magnitude;
			}
		}
		
		return pos;
	}
	
	void generateEllipticalPath()
	{
		List<Vector3> path = new List<Vector3>();
		Vector2 c = Vector2.zero;
		if(CenterObj != null)
		{
			c = new Vector2(CenterObj.transform.position.z, CenterObj.transform.position.y);
		}
		c += CenterOffset;
		
		float angle = 0;
		// The point count grows with how elliptical the shape is: equal radii give 0, which is
		// raised to the minimum of 8; radii of 250 and 100 give Ceil(1.5) = 2, times 12 = 24.
		float tempDiv = Mathf.Abs(Radius.x - Radius.y)/100;
		tempDiv = Mathf.Ceil(tempDiv);
		int div = (int)tempDiv*12;
		
		if(div < 8)
			div = 8;
		
		// A multiple of 4 puts points at angles 0, π/2, π and 3π/2, since the step
		// Mathf.PI/(div/2) equals 2π/div.
		while(div%4 != 0)
			div++;
		
		for (int i = 0; i < div; i++)
		{
			Vector2 temp = Vector2.zero;
			temp.x = Mathf.Cos(angle);
			
			temp.x *= Radius.x;
			temp.x += c.x;
			
			temp.y = Mathf.Sin(angle);
			temp.y *= Radius.y;
			temp.y += c.y;
			
			Vector2 temp2 = temp;
			temp.x = temp2.x * Mathf.Cos(OrbitRotation) - temp2.y * Mathf.Sin(OrbitRotation);
			temp.y = temp2.x * Mathf.Sin(OrbitRotation) + temp2.y * Mathf.Cos(OrbitRotation);
			
			path.Add(new Vector3(0, temp.y, temp.x));
			
			angle += Mathf.PI/(div/2);
			
		}
		
		// The first point is repeated at the end to close the loop.
		path.Add(path[0]);
		
		Path = path;
	}
}
