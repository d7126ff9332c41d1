/*
 * Shows one prompt from TextPrompts at the top centre of the screen, also in the editor.
 * SetTutorialMessage advances only from the expected previous message, so prompts appear in the
 * order the caller chains them.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class TutorialDirector : MonoBehaviour {

	public string[] TextPrompts;
	int currentMessage = -1;
	public float MessageTime = 1.5f;
	bool showMessage = false;
	
	public Font lauren;
	// Use this for initialization
	void Start () {
	}
	
	IEnumerator clearMessage(float waitTime = 1)
    {
        yield return new WaitForSeconds(waitTime);
        showMessage = false;
    }
	
	void OnGUI () {
		
		// An index outside TextPrompts, or the initial -1, draws nothing.
		if(showMessage && currentMessage >= 0 && currentMessage < TextPrompts.Length)
		{
			Vector2 size = new Vector2(Screen.width / 2.5f, 50);
			GUIStyle style = new GUIStyle();
			style.normal.textColor = Color.white;
			style.alignment = TextAnchor.MiddleCenter;
			style.fontSize = Screen.height / 20;
			style.font = lauren;
			style.wordWrap = true;

			
			GUI.Label(new Rect(Screen.width / 2 - size.x / 2, Screen.height / 30, size.x, size.y), TextPrompts[currentMessage], style);
		}
	}
	
	public void SetTutorialMessage(int messageIndex, int messageFrom)
	{
		// The message is replaced only if the current one matches messageFrom or none is set yet.
		// With current 2, (3, 2) moves to 3, while (5, 1) keeps 2 but still shows it.
		if(currentMessage == messageFrom || currentMessage < 0)
		{
			currentMessage = messageIndex;
		}
		showMessage = true;
	}
}
