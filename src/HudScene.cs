/*
 * Sets the scroll sensitivity of the HUD's scroll views when the scene opens, then hands loading
 * and closing to SceneRoot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HudScene : SceneRoot {

	public GameObject[] scrollers;
	public int standaloneScrollSensitivity;
	public int mobileScrollSensitivity;

	public override IEnumerator SceneLoad (UnityEngine.Events.UnityAction<string> Loaded)
	{
		// Entries without a ScrollRect are skipped; the mobile value is applied whatever the
		// platform.
		if(scrollers != null && scrollers.Length > 0)
		{
			foreach (GameObject scroller in scrollers) {
				ScrollRect comp = scroller.GetComponent<ScrollRect>();
				if(comp != null)
				{
					comp.scrollSensitivity = mobileScrollSensitivity;
				}
			}
		}
		
		// Must run last: the base coroutine reports the scene as loaded, which lets SceneManager
		// finish the open batch.
		yield return StartCoroutine (base.SceneLoad (Loaded));
	}
	
	public override IEnumerator SceneClose (UnityEngine.Events.UnityAction<string> Closed)
	{
		yield return StartCoroutine (base.SceneClose (Closed));
	}
}
