/*
 * Prepares the main menu when its scene opens. It shows the version, hides the resume button and
 * closes the gap when no save exists, resets input to the menu context, switches the music and
 * fills the labels from localisation. Labels are refilled whenever a LocaleChanged message arrives
 * while the component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : SceneRoot {

	public GameObject title;
	
	public GameObject resumeButton;
	public GameObject newGameButton;
	public GameObject optionsButton;
	public GameObject creditsButton;
	public GameObject exitButton;

	public GameObject versionText;

	override public IEnumerator SceneLoad (UnityEngine.Events.UnityAction<string> Loaded)
	{
		versionText.GetComponent<Text>().text = GameManager.Version.GetVersionString ();

		if(!SaveFile.Exists())
		{
			// The 35-unit shift is scaled from a 768-pixel-high reference: at 1080 pixels high it
			// becomes 35 × 1.40625 ≈ 49.2.
			Vector3 buttonMovement = new Vector3(0.0f, 35 * (Screen.height/768f), 0.0f);
			
			// hide resume game button when no save file exists
			resumeButton.SetActive(false);
			
			// shift the remaining buttons by 35 pixels to fill the gap
			newGameButton.transform.position += buttonMovement;
			optionsButton.transform.position += buttonMovement;
			creditsButton.transform.position += buttonMovement;
			exitButton.transform.position += buttonMovement;
		}

		// Clears any contexts left by the game and makes MENU current.
		InputManager.RemoveAllContexts(InputContext.MENU);

		AudioManager.StopAFX(TRANSITION.FADE);
		AudioManager.PlayBGM ("Menu", TRANSITION.INSTANT);

		LoadMenuText ();
		
		yield return StartCoroutine (base.SceneLoad (Loaded));
		
	}

	void OnEnable()
	{
		// Subscribed only while enabled; OnDisable removes the listener so a disabled menu no
		// longer receives locale changes.
		Messenger.AddListener ("LocaleChanged", LoadMenuText);
	}

	void OnDisable()
	{
		Messenger.RemoveListener ("LocaleChanged", LoadMenuText);
	}

	void LoadMenuText ()
	{
		// Fill text fields from localisation
		title.GetComponent<Text>().text = L10n.Get(L10n.LocaleSection.MainMenu, "Title");
		newGameButton.GetComponentInChildren<Text>().text = L10n.Get(L10n.LocaleSection.MainMenu, "NewGameButton");

		// The resume button is hidden when there is no save, and its label is then left untouched.
		if(resumeButton.activeInHierarchy)
		{
			resumeButton.GetComponentInChildren<Text>().text = L10n.Get(L10n.LocaleSection.MainMenu, "ResumeGameButton");
		}
		optionsButton.GetComponentInChildren<Text>().text = L10n.Get(L10n.LocaleSection.MainMenu, "OptionsButton");
		creditsButton.GetComponentInChildren<Text>().text = L10n.Get(L10n.LocaleSection.MainMenu, "CreditsButton");
		exitButton.GetComponentInChildren<Text>().text = L10n.Get(L10n.LocaleSection.MainMenu, "ExitButton");
	}
}
