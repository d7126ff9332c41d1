/*
 * Once a CollectionInfo for TargetSun reports at least RequiredStarPieces collected, this
 * condition is met and stays met. Instances keep themselves in a static list so senders can
 * message them.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarPieceCondition : Condition {
	
	public GameObject TargetSun;
	public int RequiredStarPieces;
	
	protected bool mMet;
	
	public static List<GameObject> Registered = new List<GameObject>(); 
	
	void Start () {
		Registered.Add(gameObject);
	}
	
	void OnDestroy () {
		Registered.Remove(gameObject);
	}

    public override bool isMet()
    {
        return mMet;   
    }
	
	public void OnCollectStarPiece(CollectionInfo info)
	{
		if(info.Sun == TargetSun && info.Collected >= RequiredStarPieces)
		{
			mMet = true;
		}
	}
}
