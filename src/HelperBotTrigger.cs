using UnityEngine;

public class HelperBotTrigger : MonoBehaviour {

	public HelperBot Helper;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider collider) {
		if(collider.gameObject.tag == "Player"){
			Helper.gameObject.SetActive(true);
			// Removes only this component, not the object, so it reacts to the first player entry
			// only.
			Destroy(this);
		}

	}
}
