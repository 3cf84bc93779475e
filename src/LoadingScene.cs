/*
 * Shows the loading screen while other scenes open. It loads the save, then waits for the fade-in
 * and a fixed delay before reporting loaded. On close it plays the fade-out to its end first.
 * SceneManager waits for the loaded report, so the loading screen stays up at least two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScene : SceneRoot
{
	public Animator loadingScreenAnimator;
	public UILoading loadingScript;

	public override IEnumerator SceneLoad (UnityEngine.Events.UnityAction<string> Loaded)
	{
		SaveFile.Instance.LoadSave ();
		loadingScript.SetText ();

		// Polls layer 0 each frame until the animator leaves the fade-in state.
		while(loadingScreenAnimator.GetCurrentAnimatorStateInfo(0).IsName("LoadingFadeIn"))
		{
			yield return null;
		}

		yield return new WaitForSeconds(2.0f);

		yield return StartCoroutine (base.SceneLoad (Loaded));
	}
	
	public override IEnumerator SceneClose (UnityEngine.Events.UnityAction<string> Closed)
	{
		loadingScreenAnimator.Play ("LoadingFadeOut");

		// Gives the animator time to switch to the fade-out state before its normalizedTime is
		// read.
		yield return new WaitForSeconds (0.1f);

		// normalizedTime reaches 1 once the clip has played through once.
		while(loadingScreenAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
		{
			yield return null;
		}

		// The tutorial is requested only for a new game, after the fade-out has finished and
		// before the scene reports closed.
		if(SaveFile.Instance.IsNewGame())
		{
			Messenger<TUT_INFO_STATE>.Broadcast("OpenTutorialInfo", TUT_INFO_STATE.NEW_GAME);
		}

		yield return StartCoroutine (base.SceneClose (Closed));
	}
}
