/*
 * Fades the ambient audio for key in when the collider tagged CameraWrapper enters this zone, and
 * fades it out when that collider leaves.
 */
using UnityEngine;

public class AmbientAudioTrigger : MonoBehaviour {
    public string key;

    public AmbientAudioTrigger() { }

    /// <summary>
    /// Shared by all zones, so overlapping zones start audio only on the first entry and stop it
    /// only on the last exit.
    /// </summary>
    private static int m_triggerCount = 0;
    void OnTriggerEnter(Collider col) {
		if (col.tag == "CameraWrapper") {
			Debug.Log("Entered AFX Zone");
			m_triggerCount++;
			if (m_triggerCount <= 1) {
				AudioManager.PlayAFX (key, TRANSITION.FADE);
			}
		}
	}
	void OnTriggerExit(Collider col) {
		if (col.tag == "CameraWrapper") {
			Debug.Log ("Exited AFX Zone");
			if (m_triggerCount <= 1) {
				AudioManager.StopAFX (TRANSITION.FADE);
			}
			m_triggerCount--;
		}
	}
}
