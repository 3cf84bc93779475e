/*
 * Opens the options screen in one of two layouts, depending on whether it was entered from the
 * game, and takes input focus while open. Opening pushes the OPTIONS context so game and menu
 * input is gated off. Closing removes it and input returns to the previous context.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class OptionsScene : SceneRoot {

	public GameObject optionsBackground;
	public GameObject ingameOptions;

	public GameObject invertXAxisCheckbox;
	public GameObject invertYAxisCheckbox;

	public GameObject enableShadowsCheckbox;

	override public IEnumerator SceneLoad (UnityEngine.Events.UnityAction<string> Loaded)
	{

		// A GAME context in the list means the game scene is open underneath, so the in-game panel
		// is shown instead of the full-screen background.
		if (!InputManager.HasContext (InputContext.GAME)) {
			ingameOptions.SetActive(false);
			optionsBackground.SetActive(true);
		} else {
			ingameOptions.SetActive(true);
			optionsBackground.SetActive(false);
		}


		// Always enable the checkboxes in case they have been disabled beforehand
		invertXAxisCheckbox.GetComponent<Toggle>().interactable = true;
		invertYAxisCheckbox.GetComponent<Toggle>().interactable = true;
		enableShadowsCheckbox.GetComponent<Toggle>().interactable = true;
	
		// Becomes the current context, so input queries made for GAME or MENU return neutral
		// values until this scene closes.
		InputManager.AddInputContext (InputContext.OPTIONS);

		yield return StartCoroutine (base.SceneLoad (Loaded));
	}

	public override IEnumerator SceneClose (UnityEngine.Events.UnityAction<string> Closed)
	{
		InputManager.RemoveInputContext (InputContext.OPTIONS);
		yield return StartCoroutine (base.SceneClose (Closed));
	}
}
