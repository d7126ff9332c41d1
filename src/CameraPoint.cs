/*
 * Passes this point's position to the player's camera script the first time the player stays
 * inside its trigger.
 */
using UnityEngine;

public class CameraPoint : MonoBehaviour
{
    private bool mRegistered;
	
	// Use this for initialization
	void Start () 
    {

	}
    void FixedUpdate()
    {
    }
    void OnTriggerStay( Collider collider )
    {
        // The player is matched by the GameObject's ToString text. mRegistered is set even when
        // the player has no camera script, so each point is tried only once.
        if( (mRegistered == false) && collider.gameObject.ToString().Equals("Player (UnityEngine.GameObject)") )
        {
            Player player = collider.gameObject.GetComponent("Player") as Player;
            if( player && (player.getCamScript() != null) )
            {
                player.getCamScript().AddPos( transform.position );
            }
            mRegistered = true;
        }
    }
}
