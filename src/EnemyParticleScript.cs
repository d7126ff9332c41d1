/*
 * Shows one child renderer at a time, moving to the next every SPF seconds through the first
 * `things` children, and turns the object round when it faces left.
 */
using UnityEngine;

public class EnemyParticleScript : MonoBehaviour {
    public float SPF = 0.5f;
    public int things = 4;
    private float timer;
    private int index;
    private Transform child;
    
	// Use this for initialization
	void Start () {
        timer = 0.0f;
        index = 0;
        child = transform.GetChild(index);
	}
	
	// Update is called once per frame
	void Update () {
        timer += Time.deltaTime;
        // The current child is hidden, index wraps to 0 on reaching things (3 goes to 0 when
        // things is 4), and the next child is shown, so at least `things` children must exist.
        if (timer >= SPF) {
            timer = 0.0f;
            child = transform.GetChild(index);
            child.renderer.enabled = false;
            index++;
            if (index >= things) {
                index = 0;
            }
            child = transform.GetChild(index);
            child.renderer.enabled = true;
        }
        float mod = 0.5f;
        // Vector3.left.x is -1, so this catches right.x between -1.5 and -0.5. A 180 degree roll
        // about z makes right.x positive again, and the local z position is mirrored with it.
        if (transform.right.x > Vector3.left.x - mod) {
            if (transform.right.x < Vector3.left.x + mod) {
                transform.Rotate(new Vector3(0, 0, 180), Space.Self);
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z * -1.0f);
            }
        }
	}
}
