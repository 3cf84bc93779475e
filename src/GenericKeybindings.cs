using UnityEngine;

public class GenericKeybindings : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	}
	
	// Update is called once per frame
	void Update () {
		// True only on the frame the key goes down.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// Has no effect when running inside the Unity editor.
			Application.Quit();
		}
	}
}
