/*
 * While a Player-tagged object touches or stays in this object's collider or trigger, each physics
 * callback asks the TutorialDirector on Tutorial to show messageIndex; leaving sends -1 with the
 * same index. Leaving also starts a countdown in FixedUpdate, and with DestroyAfterReading set the
 * object is destroyed one second after exit unless the player returns first.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    private const float DECAY_TIME = 1.0f;
    public int messageIndex;
    public GameObject Tutorial;
    bool triggered;
    public bool DestroyAfterReading;
    float decayTimer;
    bool startDecay;
    private void OnCollisionStay(Collision collision)
    {

        if (Tutorial != null && collision.gameObject.tag == "Player")
        {
            Tutorial.GetComponent<TutorialDirector>().SetTutorialMessage(messageIndex, messageIndex);
            // The timer resets only on the first stay after an exit, so re-entering restarts the
            // one-second countdown from zero.
            if (!triggered)
            {
                decayTimer = 0.0f;
            }
            triggered = true;
            startDecay = false;
        }
    }

    private void OnTriggerStay(Collider collision)
    {
        if (Tutorial != null && collision.gameObject.tag == "Player")
        {
            Tutorial.GetComponent<TutorialDirector>().SetTutorialMessage(messageIndex, messageIndex);
            if (!triggered)
            {
                decayTimer = 0.0f;
            }
            triggered = true;
            startDecay = false;
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (Tutorial != null && collision.gameObject.tag == "Player")
        {
            Tutorial.GetComponent<TutorialDirector>().SetTutorialMessage(-1, messageIndex);
            triggered = false;
            startDecay = true;
        }
    }

    private void OnTriggerExit(Collider collision)
    {
        if (Tutorial != null && collision.gameObject.tag == "Player")
        {
            Tutorial.GetComponent<TutorialDirector>().SetTutorialMessage(-1, messageIndex);
            triggered = false;
            startDecay = true;
        }
    }

    private void FixedUpdate()
    {
        if (startDecay)
        {
            // Inside FixedUpdate, Time.deltaTime yields the fixed timestep.
            decayTimer += Time.deltaTime;
            if (decayTimer >= DECAY_TIME && DestroyAfterReading)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
