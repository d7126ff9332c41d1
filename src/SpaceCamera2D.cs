/*
 * Orthographic camera that normally tracks FollowObject in the z–y plane. An OnCollectStarPiece
 * message switches it to a target run: it widens toward ZoomOutLevel and glides to the sun's
 * position plus its ZoomOffset. After holding there past AliveTime, it plays a sound and sends
 * OnMakeAlive to every object in StarPieceCondition.Registered, itself included, and it returns to
 * following at ViewTime. Every physics step it also checks the registered suns for victory, which
 * shows a banner and loads the main menu three seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpaceCamera2D : MonoBehaviour 
{
    public GameObject FollowObject = null;
    public static Camera Cam;
	Camera mThis;

	public AudioClip Sungrowing;
    bool Victory;
    float VictoryClock;

    public AudioClip woohoo;
    protected bool woohooPlayed;
    public Font lauren;

    public float Zoom;
    public float ZoomAcc = -0.25f;
    public float ZoomSpeed;
    public float ZoomMaxSpeed = 2;
    public float ZoomOutLevel;
    public float ZoomInLevel;

    public float MoveAcc = 1;
    public float MoveSpeed;
    public float MoveMaxSpeed = 5;

    Vector2 mTargetPos;

    float ViewTimer;
    float ViewTime = 5;
    bool MessageSent;
    public float AliveTime = 3;

    bool mFollow = true;

	public bool rotateWithPlayer = false;

	void Start () 
    {
        Cam = camera;
		StarPieceCondition.Registered.Add (gameObject);
        UnityEngine.Screen.orientation = ScreenOrientation.LandscapeLeft;
		mThis = gameObject.GetComponent("Camera") as Camera;
        // The starting orthographic size becomes the zoomed-in level that Reset returns to.
        ZoomInLevel = mThis.orthographicSize;
	}
	
    void OnDestroy()
    {
		StarPieceCondition.Registered.Remove (gameObject);

    }

	void FixedUpdate()
    {
        CheckWin();

        // Follow lock.
		if (FollowObject != null && mFollow)
        {
            transform.position = new Vector3(transform.position.x, FollowObject.transform.position.y, FollowObject.transform.position.z);
		}
        // Target lock.
        else
        {
            Vector2 currPos = new Vector2(transform.position.z, transform.position.y);
            // Exact float equality ends the run. That works because the zoom is clamped to exactly
            // ZoomOutLevel and the position is snapped to exactly mTargetPos below.
            if (currPos.x != mTargetPos.x || currPos.y != mTargetPos.y || this.Zoom != ZoomOutLevel)
            {
                if (this.Zoom != ZoomOutLevel)
                {
					this.Zoom = mThis.orthographicSize;
                    // Speed builds by |ZoomAcc| each step up to the cap, so the defaults give
                    // 0.25, 0.5 and so on up to 2 units per step.
                    ZoomSpeed += Mathf.Abs(ZoomAcc);
                    if (ZoomSpeed > ZoomMaxSpeed)
                    {
                        ZoomSpeed = ZoomMaxSpeed;
                    }

                    Zoom += ZoomSpeed;
                    if (Zoom > ZoomOutLevel)
                    {
                        Zoom = ZoomOutLevel;
                    }
                    mThis.orthographicSize = Zoom;
                }
                if (currPos.x != mTargetPos.x || currPos.y != mTargetPos.y)
                {
                    // Distances for the snap test below are measured from FollowObject's position,
                    // even though the camera is not following it now.
                    Vector2 planetPos = new Vector2(FollowObject.transform.position.z, FollowObject.transform.position.y);

                    Vector2 dir = mTargetPos - currPos;

                    MoveSpeed += MoveAcc;
                    if (MoveSpeed > MoveMaxSpeed)
                    {
                        MoveSpeed = MoveMaxSpeed;
                    }
                    dir.Normalize();
                    currPos += dir * MoveSpeed;

                    // Snaps onto the target once the stepped position lies farther from
                    // FollowObject than the target does.
                    if ((mTargetPos - planetPos).magnitude < (currPos - planetPos).magnitude)
                    {
                        currPos = mTargetPos;
                    }
					transform.position = new Vector3(transform.position.x, currPos.y, currPos.x);
                }
            }
            else
            {
                // ViewTimer only runs once the camera has arrived and fully zoomed out. With the
                // defaults, the message goes out after 3 seconds there and Reset follows at 5.
                if (ViewTimer > AliveTime && !MessageSent)
                {
                    audio.PlayOneShot(Sungrowing);
					foreach (GameObject i in	StarPieceCondition.Registered)
					{
						i.SendMessage("OnMakeAlive", SendMessageOptions.DontRequireReceiver);
					}
                    MessageSent = true;
                }
                ViewTimer += Time.deltaTime;
                if (ViewTimer >= ViewTime)
                {
                    Reset();
                }
            }
        }
	}

    public void OnCollectStarPiece(CollectionInfo info)
    {
        // Turning off following hands control to the target branch in FixedUpdate. The timers
        // restart so each collection sends its own message.
        mFollow = false;
        ViewTimer = 0;
        MessageSent = false;
        mTargetPos = new Vector2(info.Sun.transform.position.z, info.Sun.transform.position.y);
        Star sun = info.Sun.GetComponent("Star") as Star;
        if (sun)
        {
            mTargetPos += sun.ZoomOffset;
        }
    }

    private void Reset()
    {
        // Restores follow mode and the original zoom at once, without easing back.
        mFollow = true;
        ZoomSpeed = 0;
		mThis.orthographicSize = ZoomInLevel;
        Zoom = ZoomInLevel;
        MoveSpeed = 0;

        mTargetPos = Vector2.zero;
        ViewTimer = 0;
        MessageSent = false;
    }

    private void CheckWin()
    {
        if (Victory)
        {
            // Victory latches: once it is true, the suns are no longer re-checked and only the
            // clock advances.
            VictoryClock += UnityEngine.Time.deltaTime;
            if (VictoryClock >= 3.0f)
            {
                Application.LoadLevel("MainMenu");
            }
        }
        else
        {
            // Victory needs at least one registered sun, and every one of them to pass
            // CheckVictory.
            Victory = SpaceObject.Suns.Count > 0;
            foreach (Star star in SpaceObject.Suns)
            {
                if (!star.CheckVictory())
                {
                    Victory = false;
                }
            }
        }
    }

    void OnGUI()
    {
        if (Victory)
        {
            // woohooPlayed limits the sound to the first OnGUI call after victory. The main
            // camera's audio is stopped first.
            if (!woohooPlayed)
            {
                AudioSource a = UnityEngine.Camera.main.GetComponent("AudioSource") as AudioSource;
                if (a)
                {
                    a.Stop();
                }
                audio.PlayOneShot(woohoo);
                Debug.Log("YAY?");
                woohooPlayed = true;
            }

            Vector2 vAreaSize = new Vector2(130, 130);
            GUIStyle guiStyle = new GUIStyle();
            guiStyle.normal.textColor = Color.white;
            guiStyle.alignment = TextAnchor.MiddleCenter;
            // The font is a sixth of the screen height, and the box sits 130 pixels below the
            // centre.
            guiStyle.fontSize = UnityEngine.Screen.height / 6;
            guiStyle.font = lauren;
            GUI.TextArea(new Rect(Screen.width /2 - vAreaSize.x / 2, Screen.height / 2 + vAreaSize.y, vAreaSize.x, vAreaSize.y), "VICTORY!", guiStyle);
        }
    }
}
