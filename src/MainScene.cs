/*
 * Opens the gameplay scene: it loads the save, applies stored options to the camera and audio,
 * starts the game music and makes GAME the current input context. Closing removes that context so
 * input falls back to the one entered before it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MainScene : SceneRoot
{

	public override IEnumerator SceneLoad (UnityEngine.Events.UnityAction<string> Loaded)
	{
		SaveFile.Instance.Load ();


		OptionsFile o = OptionsFile.Instance;

		GameManager.s_CameraManager.movementSensitivity = o.scrollSensitivity;
		AudioManager.SetBGMVolume(o.bgmVolume);
		AudioManager.SetSFXVolume(o.sfxVolume);
		AudioManager.SetMasterVolume(o.masterVolume);

		AudioManager.PlayBGM ("Main", TRANSITION.FADE);

		// Set Input context for main scene
		InputManager.AddInputContext (InputContext.GAME);
		
		// Reporting loaded last means the open batch, and its callback, completes only after these
		// settings are applied.
		yield return StartCoroutine (base.SceneLoad (Loaded));
	}

	public override IEnumerator SceneClose (UnityEngine.Events.UnityAction<string> Closed)
	{
		InputManager.RemoveInputContext (InputContext.GAME);

		yield return StartCoroutine (base.SceneClose (Closed));
	}
}
