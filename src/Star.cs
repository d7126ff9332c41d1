/*
 * A Planet2D that registers itself in SpaceObject.Suns, grows as star pieces are added, and sets
 * Victory once enough have been collected. AddStarPiece sets a new target size and notifies the
 * registered condition objects, and FixedUpdate then eases the scale toward that target before the
 * inherited gravity passes run. OnGUI draws one shard counter per sun along the top right. A
 * player hitting the sun is reset to its last planet or sent back to the menu.
 */
using UnityEngine;

public class Star : Planet2D
{
	//Gui stuffs
	public int mCollectedPieces = 0;
	public Texture2D SunTexture;
	public Texture2D SunBorder;
	public Texture2D SunShardGUI;
	//end gui

	public float StartSize = 70f;
	public float StartGrav = 400f;
	public float EndSize = 90f;
	public float EndGrav = 400f;

	private Vector3 targetScale = Vector3.one;
	public float ScaleSpeed = .2f;

	public int NumStarPieces = 3;

	public bool SafeSun = true;

	public Vector2 ZoomOffset = new Vector2(0f,0f);

	void Start()
	{
		SpaceObject.Suns.Add(this);
		// Setting the target to the start size keeps ManageScale idle until the first piece
		// arrives.
		transform.localScale = StartSize * Vector3.one;
		targetScale = transform.localScale;
	}

	void OnDestroy()
	{
		SpaceObject.Suns.Remove(this);
	}

	void FixedUpdate()
	{
		CheckWin();
		ManageScale();

		applyEnergyGravity();
		applyGravity();

	}

	public void OnGUI()
	{
		int index = SpaceObject.Suns.IndexOf(this);
		// The box is a ninth of the screen height, with a fifth of that as padding, and each sun's
		// index moves it one box left. At a height of 900 the box is 100 with padding 20, and
		// index 1 starts at width - 240.
		float SunBoxY = Screen.height/9;
		float SunBoxPadding = SunBoxY/5f;
		Vector2 SunBoxStart = new Vector2(Screen.width - SunBoxY - SunBoxPadding, SunBoxPadding);
		SunBoxStart.x -= ((SunBoxY + SunBoxPadding)*index);

		// the shard texture has 5 sections
		// make our UV section 1/5 wide, move it 1/5 every number collected.
		if (SunShardGUI)
		{
			 
			// The UV window is a fifth of the texture wide and its x offset is collected/5, so 2
			// pieces show the section starting at 0.4.
			GUI.DrawTextureWithTexCoords( new Rect(SunBoxStart.x,SunBoxStart.y,SunBoxY,SunBoxY), SunShardGUI, new Rect(mCollectedPieces/5.0f,0.0f,1.0f/5.0f,1) );
		}
		
	}

	public bool CheckVictory()
	{
		return Victory;
	}

	private void CheckWin()
	{
		if (!Victory)
		{
			if (mCollectedPieces >= NumStarPieces)   	
				Victory = true;
		
		}
	}

	private void ManageScale()
	{
		// Each step moves all three axes by ScaleSpeed, taking the direction from z, until the gap
		// is within ScaleSpeed, and then snaps to the target. Growing from 70 to 76.67 at 0.2 per
		// step takes 33 steps before the snap.
		if ((transform.localScale - targetScale).magnitude > ScaleSpeed)
		{
			int sign = 1;

			if (targetScale.z < transform.localScale.z)
				sign = -1;

			transform.localScale += ((Vector3.one * sign)* ScaleSpeed);
		}
		else if (transform.localScale != targetScale)
		{
			transform.localScale = targetScale;
		}
	}

	public void AddStarPiece(int value)
	{
		mCollectedPieces += value;

		// The size is linear in the collected fraction. With 70 to 90 and three pieces, one piece
		// targets 76.67 and three target 90.
		targetScale = (StartSize + (((float)mCollectedPieces / NumStarPieces) * (EndSize - StartSize))) * Vector3.one;

		CollectionInfo info;
		info.Sun = this.gameObject;
		info.Collected = mCollectedPieces;

		// Every registered object receives the collection info by SendMessage, and one without a
		// handler is skipped without an error.
		foreach(GameObject star in StarPieceCondition.Registered)
		{
			star.SendMessage("OnCollectStarPiece", info, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag != "Player")
			return;

		if (SpaceObject.Player != null)
		{
			// The result uses the global player rather than the colliding object. With SafeSun on
			// and a visited planet, the player is reset there; otherwise the stored level is
			// lowered and the menu loads.
			if (SpaceObject.Player.GetComponent<SpacePlayer2D>().lastVisited != null && SafeSun)
			{
				Debug.Log ("Hey! If you wanted the sun to kill instead, just uncheck SafeSun!");
				SpaceObject.Player.GetComponent<SpacePlayer2D>().ResetToLastPlanet();
			}
			else 
			{
				Debug.Log (SpaceObject.Player.GetComponent<SpacePlayer2D>().lastVisited);
                int lastLvl = PlayerPrefs.GetInt(MenuGUI.LastLevel, 0) - 1;

                if (lastLvl < 0) lastLvl = 0;
                PlayerPrefs.SetInt(MenuGUI.LastLevel, lastLvl);
				Application.LoadLevel("MainMenu");
			}
		}



	}
}
