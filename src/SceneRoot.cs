/*
 * Serves as the base for each scene's root component. SceneManager calls OnSceneOpen and
 * OnSceneClose, which report the first handshake step at once and then run a virtual coroutine
 * that reports the second. Subclasses override SceneLoad or SceneClose and yield the base version
 * last, so the scene counts as loaded or closed only after their own work.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class SceneRoot : MonoBehaviour {
	
	public void OnSceneOpen(UnityAction<string> Initialised, UnityAction<string> Loaded)
	{
		// Reporting initialised first puts this scene in the set the open batch waits on, so the
		// batch cannot finish before the loaded report arrives.
		Initialised(gameObject.name);
		StartCoroutine(SceneLoad(Loaded));
	}
	
	public void OnSceneClose(UnityAction<string> Disabled, UnityAction<string> Closed)
	{
		Disabled (gameObject.name);
		StartCoroutine(SceneClose(Closed));
	}
	
	public virtual IEnumerator SceneLoad(UnityAction<string> Loaded)
	{
		// The one-frame wait means the loaded report never arrives within the same call as the
		// initialised one.
		yield return null;
		Loaded (gameObject.name);
	}
	
	public virtual IEnumerator SceneClose(UnityAction<string> Closed)
	{
		yield return null;
		Closed (gameObject.name);
	}
	
}
