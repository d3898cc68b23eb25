/*
 * Sets a label's text and destroys its GameObject ten seconds after Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timestamp : MonoBehaviour {
	public Text textObj;
	// Use this for initialization
	void Start () {
		Invoke ("End", 10);
	}
	
	public void End () {
		Destroy (gameObject);
	}
	
	public void SetText (string text) {
		// Falls back to a child Text if none is assigned.
		if (textObj == null) {
			textObj = GetComponentInChildren<Text> ();
		}
		if (textObj != null) {
			textObj.text = text;
		}
	}
}
