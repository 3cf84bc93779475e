/*
 * Credits scene root that adds nothing to SceneRoot loading or closing; each override runs the
 * base coroutine and waits for it to finish.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class CreditsScene : SceneRoot
{
	SceneManager m_sceneManager;

	private void Start()
	{
		
	}

	public override IEnumerator SceneLoad(UnityAction<string> Loaded)
	{
		yield return StartCoroutine(base.SceneLoad(Loaded));
	}

	public override IEnumerator SceneClose(UnityAction<string> Closed)
	{
		yield return StartCoroutine(base.SceneClose(Closed));
	}
}
