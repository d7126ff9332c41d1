/*
 * Camera that orbits a SpacePlayer. It drifts outward while the player is off a planet and back in
 * once the player lands, with mZoom tracking how far it has moved along its own view axis. Mouse
 * positions away from the screen centre rotate it around the player, and the scroll wheel zooms.
 * After TimeUntilAutoCam steps without rotation input, or while right shift is held, it snaps back
 * to a fixed offset and angle.
 */
using UnityEngine;

public class SpaceCam : MonoBehaviour 
{
	public	Vector3 DistanceFromPlayer;
	public GameObject TargetPlayer;
	SpacePlayer playerScript;
	public float RotSpeed = 2.0f;
	public float ZoomSpeed = 0.5f;

	public float mZoom;
	public float AutoZoomSpeed;
	public float AutoZoomAcc = -0.25f;
	public float AutoZoomMaxSpeed = 2;
	public	float MaxAutoZoomDistance = 500;
	public bool stopZooming = false;
	public bool isOnPlanet;

	int interactionTimer = 0;
	public	int TimeUntilAutoCam = 180;

	public int MouseInputBuffer = 100;
	public float Multiplier = 550.0f;

	void Start ()
	{
		if (TargetPlayer != null)
		{
			playerScript = TargetPlayer.GetComponent ("SpacePlayer") as SpacePlayer;
		}
		// Scales the cap by ZoomSpeed once, so the defaults give 2 × 0.5 = 1 unit per step.
		AutoZoomMaxSpeed *= ZoomSpeed;
	}

	void FixedUpdate ()
	{
		if (!playerScript.OnPlanet())
		{
			// Crossing between off-planet and on-planet restarts the zoom from rest and lets it
			// run again.
			if (isOnPlanet) {
				AutoZoomSpeed = 0;
				stopZooming = false;
			}
			isOnPlanet = false;

			if (!stopZooming)
			{
				AutoZoomSpeed += AutoZoomAcc;
				if (Mathf.Abs (AutoZoomSpeed) > AutoZoomMaxSpeed)
				{
					// AutoZoomAcc is negative by default, so the speed grows negative and the
					// camera backs away. A speed beyond the cap is set to the negative cap.
					AutoZoomSpeed = -AutoZoomMaxSpeed;
				}
				// Zooming out stops until the next landing once one more step would take mZoom
				// past MaxAutoZoomDistance.
				if (Mathf.Abs (mZoom + AutoZoomSpeed) <= MaxAutoZoomDistance)
				{
					transform.Translate (new Vector3 (0, 0, AutoZoomSpeed), Space.Self);
					mZoom += AutoZoomSpeed;
				}
				else
				{
					stopZooming = true;
				}
			}
		}
		else if (playerScript.OnPlanet ())
		{
			if (!isOnPlanet) {
				AutoZoomSpeed = 0;
				stopZooming = false;
			}
			isOnPlanet = true;

			if (!stopZooming) {
				AutoZoomSpeed -= AutoZoomAcc;
				if (Mathf.Abs (AutoZoomSpeed) > AutoZoomMaxSpeed) {
					AutoZoomSpeed = AutoZoomMaxSpeed;
				}
				// On a planet, zooming in stops once another step would bring mZoom to 0 or above.
				if (mZoom + AutoZoomSpeed < 0) {
					transform.Translate (new Vector3 (0, 0, AutoZoomSpeed), Space.Self);
					mZoom += AutoZoomSpeed;
				} else {
					stopZooming = true;
				}
			}
		}

		// interactionTimer counts steps since the last mouse input; past TimeUntilAutoCam the
		// camera resets itself.
		interactionTimer++;
		if (interactionTimer > TimeUntilAutoCam) {
			reset ();
		}
		float RotY = 0.0f;
		float RotZ = 0.0f;

		if (isMouseInView()) {
			// Outside a dead zone of MouseInputBuffer pixels, the turn grows with the distance
			// from centre. On a 1920-wide screen, x at 1360 gives 400 / 550 ≈ 0.73, which times
			// RotSpeed 2 is about 1.45 degrees this step.
			if (Input.mousePosition.x > Screen.width / 2 + MouseInputBuffer)
			{
				interactionTimer = 0;
				RotY += Mathf.Abs((Screen.width / 2 - Input.mousePosition.x)/Multiplier);
			}
			else if (Input.mousePosition.x < Screen.width / 2 - MouseInputBuffer)
			{
				interactionTimer = 0;
				RotY -= Mathf.Abs((Screen.width / 2 - Input.mousePosition.x)/Multiplier);
			}

			RotY *= RotSpeed;

			if (Input.mousePosition.y > Screen.height /2 + MouseInputBuffer)
			{
				interactionTimer = 0;
				RotZ -= Mathf.Abs((Screen.height / 2 - Input.mousePosition.y)/Multiplier);
			}
			else if (Input.mousePosition.y < Screen.height /2 - MouseInputBuffer)
			{
				interactionTimer = 0;
				RotZ += Mathf.Abs((Screen.height / 2 - Input.mousePosition.y)/Multiplier);
			}

			// Scrolling zooms but, unlike rotation, does not reset interactionTimer.
			float zoom = 0.0f;
			if (Input.GetAxis("Mouse ScrollWheel") > 0)
			{ 
				zoom++; 
			}
			else if (Input.GetAxis("Mouse ScrollWheel") < 0)
			{ 
				zoom--;
			}
			zoom *= ZoomSpeed;
			transform.Translate( new Vector3(0,0,zoom), Space.Self);
			mZoom += zoom;

			transform.RotateAround(TargetPlayer.transform.position,transform.TransformDirection(Vector3.right),RotZ);
			transform.RotateAround(TargetPlayer.transform.position,TargetPlayer.transform.TransformDirection(Vector3.up) , RotY );
		}

		if (Input.GetKey (KeyCode.RightShift)) {
			reset();
		}
	}

	 void followPlayer ()
		{
		}

	private bool isMouseInView()
	{
		Vector2 posVec = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
		if (posVec.x > 0 && posVec.x < Screen.width && posVec.y > 0 && posVec.y < Screen.height) {
			return true;
		}
		return false;
	}

	private void reset()
	{
		// reset clears mZoom along with the pose, so the auto-zoom limits count from here.
		// interactionTimer is left alone, so reset repeats every step until the mouse turns the
		// camera.
		mZoom = 0;
		transform.localPosition = DistanceFromPlayer;
		transform.localEulerAngles = new Vector3 (38.33644f, 0, 0);
	}

	void lookAtPlanet()
	{
		// Aims at the closest planet while its pull on the player is under 50, and otherwise
		// resets.
		if (playerScript) {
			if (playerScript.closestPlanet.ActiveGravity < 50.0f) {
				transform.LookAt (playerScript.closestPlanet.transform.position);
			}
			else {
				reset();
			}
		}
	}
}
