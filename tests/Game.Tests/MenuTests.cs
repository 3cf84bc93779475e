/*
 * Builds a client, the messaging dialogs and hand-made scenes in the test world, then presses the
 * main menu's buttons. The tests check what the dialogs show, which scenes open or close, the
 * input contexts, the menu layout and its music. Messaging creates the in-game and out-of-game
 * dialogs that the menu and other callers write into. Scenes are registered with EngineHost as
 * builder functions, so SceneManager.OpenScene creates them on later frames. This is why tests
 * step frames before checking.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Dialogs and menu: GlobalMessageManager with its two UIGloabalMessaging dialogs, the
/// main menu's buttons (UIMenu) and the Menu scene (MainMenuManager).
/// </summary>
public class MenuTests
{
	GlobalMessageManager m_messaging;

	public MenuTests()
	{
		TestWorld.Reset();
		// The start's Client object: its SceneManager loads the options and the locale on the first Step.
		GameObject client = new GameObject("Client");
		GameVersionUtility version = client.AddComponent<GameVersionUtility>();
		// The version the menu's version label is expected to show.
		version.versionString = "1.3";
		version.isLiteVersion = false;
		client.AddComponent<SceneManager>();
		m_messaging = Messaging();
		// Three frames let the client start up before any test runs.
		TestWorld.Step(3);
	}

	static Text Label(string name, Transform parent)
	{
		GameObject label = new GameObject(name);
		// SetParent with false keeps local values, so the label sits at its parent's origin.
		label.transform.SetParent(parent, false);
		return label.AddComponent<Text>();
	}

	/// <summary>A button object with its label as a child, as the scenes' buttons are.</summary>
	static GameObject Button(string name, Transform parent, out Text label)
	{
		GameObject button = new GameObject(name);
		button.transform.SetParent(parent, false);
		button.AddComponent<Image>();
		// The label is a child of the button, which LabelOf finds with GetComponentInChildren.
		label = Label(name + "Label", button.transform);
		return button;
	}

	static GameObject Button(string name, Transform parent)
	{
		Text label;
		// Overload for callers that do not need the label.
		return Button(name, parent, out label);
	}

	/// <summary>A hidden dialog; its message sits in a 400 x 300 panel, which the patch notes measure.</summary>
	static UIGloabalMessaging Dialog(string name, Transform parent)
	{
		GameObject root = new GameObject(name);
		root.transform.SetParent(parent, false);
		UIGloabalMessaging dialog = root.AddComponent<UIGloabalMessaging>();
		dialog.titleText = Label("Title", root.transform);
		GameObject panel = new GameObject("Panel");
		// The patch notes measure this size to decide how much fits on a page; a later test
		// narrows it to 150 wide.
		panel.AddComponent<RectTransform>().sizeDelta = new Vector2(400f, 300f);
		panel.transform.SetParent(root.transform, false);
		dialog.messageText = Label("Message", panel.transform);
		dialog.positiveButton = Button("Positive", root.transform, out dialog.positiveButtonText);
		dialog.negativeButton = Button("Negative", root.transform, out dialog.negativeButtonText);
		// Hidden until a message opens it; tests read activeSelf to see whether a dialog is
		// showing.
		root.SetActive(false);
		return dialog;
	}

	/// <summary>The Messaging scene's content: the manager with its in-game and out-of-game dialogs.</summary>
	internal static GlobalMessageManager Messaging()
	{
		GameObject root = new GameObject("Messaging");
		// The root stays inactive so GlobalMessageManager wakes only after both dialogs are
		// assigned.
		root.SetActive(false);
		GlobalMessageManager manager = root.AddComponent<GlobalMessageManager>();
		manager.m_inGameGlobalMessagingUI = Dialog("InGameMessage", root.transform);
		manager.m_outGameGlobalMessagingUI = Dialog("OutGameMessage", root.transform);
		root.SetActive(true);
		return manager;
	}

	UIGloabalMessaging OutGame { get { return m_messaging.m_outGameGlobalMessagingUI; } }

	static UIMenu Menu()
	{
		UIMenu menu = new GameObject("UIMenu").AddComponent<UIMenu>();
		// One frame so UIMenu's Start runs before any button is pressed.
		TestWorld.Step();
		return menu;
	}

	static void PlainScenes(params SCENES[] scenes)
	{
		foreach (SCENES scene in scenes)
		{
			// Each scene is a bare root with a SceneRoot, enough for SceneManager to open and
			// close it.
			EngineHost.RegisterScene(scene.ToString(), () => new GameObject(scene.ToString()).AddComponent<SceneRoot>());
		}
	}

	[Fact]
	public void NewGameOverASaveAsksFirstAndOnlyYesDeletesIt()
	{
		// With a saved city, NewGame asks before deleting anything.
		SaveFile.Instance.cityName = "Purrton";
		SaveFile.Instance.Save();
		UIMenu menu = Menu();

		menu.NewGame();
		Assert.True(OutGame.gameObject.activeSelf);
		Assert.Equal("Warning", OutGame.titleText.text);
		Assert.StartsWith("A new game deletes your current city (score 0)", OutGame.messageText.text);
		Assert.Equal("Yes", OutGame.positiveButtonText.text);
		Assert.Equal("No", OutGame.negativeButtonText.text);
		Assert.True(OutGame.negativeButton.activeSelf);

		// No only closes the dialog; the save file stays.
		OutGame.NegativeButton();
		Assert.False(OutGame.gameObject.activeSelf);
		Assert.True(SaveFile.Exists());

		menu.NewGame();
		// Yes deletes the save and closes the dialog without a Step.
		OutGame.PositiveButton();
		Assert.False(OutGame.gameObject.activeSelf);
		Assert.False(SaveFile.Exists());
	}

	[Fact]
	public void NewGameWithoutASaveClosesTheMenuAtOnce()
	{
		PlainScenes(SCENES.Menu);
		// The Menu scene opens alone, and three frames let it load before the menu is used.
		SceneManager.OpenScene(null, false, SCENES.Menu);
		TestWorld.Step(3);
		UIMenu menu = Menu();

		menu.NewGame();
		TestWorld.Step();
		Assert.False(OutGame.gameObject.activeSelf);
		Assert.False(SceneManager.IsSceneOpen(SCENES.Menu));
	}

	[Fact]
	public void ResumeWithTheGameOpenClosesOnlyTheMenu()
	{
		PlainScenes(SCENES.Main, SCENES.Hud, SCENES.Menu);
		SceneManager.OpenScene(null, false, SCENES.Main, SCENES.Hud, SCENES.Menu);
		// Ten frames to load all three scenes.
		TestWorld.Step(10);
		UIMenu menu = Menu();

		menu.PlayGame();
		TestWorld.Step(3);
		Assert.False(SceneManager.IsSceneOpen(SCENES.Menu));
		Assert.True(SceneManager.IsSceneOpen(SCENES.Main));
		Assert.True(SceneManager.IsSceneOpen(SCENES.Hud));
	}

	[Fact]
	public void OptionsAndCreditsButtonsToggleTheirScenesAndExitQuits()
	{
		EngineHost.RegisterScene("Options", () =>
		{
			GameObject root = new GameObject("Options");
			root.SetActive(false);
			OptionsScene options = root.AddComponent<OptionsScene>();
			options.optionsBackground = new GameObject("Background");
			options.ingameOptions = new GameObject("InGame");
			options.invertXAxisCheckbox = new GameObject("InvertX");
			// InvertX starts non-interactable; opening the options from the menu must make it
			// interactable.
			options.invertXAxisCheckbox.AddComponent<Toggle>().interactable = false;
			options.invertYAxisCheckbox = new GameObject("InvertY");
			options.invertYAxisCheckbox.AddComponent<Toggle>();
			options.enableShadowsCheckbox = new GameObject("Shadows");
			options.enableShadowsCheckbox.AddComponent<Toggle>();
			root.SetActive(true);
		});
		EngineHost.RegisterScene("Credits", () => new GameObject("Credits").AddComponent<CreditsScene>());
		InputManager.RemoveAllContexts(InputContext.MENU);
		UIMenu menu = Menu();

		menu.OpenOptionsMenu();
		TestWorld.Step(3);
		Assert.True(SceneManager.IsSceneOpen(SCENES.Options));
		// Opened from the menu (no GAME context): the full-screen panel, not the in-game one.
		OptionsScene scene = GameObject.Find("Options").GetComponent<OptionsScene>();
		Assert.True(scene.optionsBackground.activeSelf);
		Assert.False(scene.ingameOptions.activeSelf);
		Assert.True(scene.invertXAxisCheckbox.GetComponent<Toggle>().interactable);
		Assert.Equal(InputContext.OPTIONS, InputManager.GetCurrentContext());
		// A second press toggles the scene closed and drops the OPTIONS context.
		menu.OpenOptionsMenu();
		TestWorld.Step(3);
		Assert.False(SceneManager.IsSceneOpen(SCENES.Options));
		Assert.False(InputManager.HasContext(InputContext.OPTIONS));

		menu.OpenCredits();
		TestWorld.Step(3);
		Assert.True(SceneManager.IsSceneOpen(SCENES.Credits));
		menu.OpenCredits();
		TestWorld.Step(3);
		Assert.False(SceneManager.IsSceneOpen(SCENES.Credits));

		menu.ExitGame();
		// The quit is seen through the request EngineHost records.
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void PatchNotesShowFiveLinesAPageAndMoreShowsTheRest()
	{
		// The file must hold 6 to 10 lines, so a five-line page is never the whole file and More
		// always has lines left.
		string[] lines = File.ReadAllText(Path.Combine(EngineHost.ResourcesPath, "PatchNotes.txt")).Split('\n');
		Assert.InRange(lines.Length, 6, 10);
		UIMenu menu = Menu();

		menu.PatchNotes();
		Assert.Equal("Patch Notes", OutGame.titleText.text);
		// Each line is shown with its own trailing newline.
		Assert.Equal(string.Concat(lines.Take(5).Select(l => l + "\n")), OutGame.messageText.text);
		Assert.Equal("Thanks", OutGame.positiveButtonText.text);
		Assert.Equal("More", OutGame.negativeButtonText.text);

		OutGame.NegativeButton();
		Assert.True(OutGame.gameObject.activeSelf);
		Assert.Equal(string.Concat(lines.Skip(5).Select(l => l + "\n")), OutGame.messageText.text);
		// On the last page More is hidden.
		Assert.False(OutGame.negativeButton.activeSelf);
		OutGame.PositiveButton();
		Assert.False(OutGame.gameObject.activeSelf);

		// In a narrow dialog the wrapped lines fill the page sooner, and More goes on from there to
		// the last line.
		OutGame.messageText.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(150f, 300f);
		menu.PatchNotes();
		string shown = OutGame.messageText.text;
		Assert.True(shown.Length < string.Concat(lines.Take(5).Select(l => l + "\n")).Length);
		// Bounded by the line count so a More button that stays visible cannot loop forever; the
		// pages joined together must give the whole file.
		for (int page = 0; page < lines.Length && OutGame.negativeButton.activeSelf; page++)
		{
			OutGame.NegativeButton();
			shown += OutGame.messageText.text;
		}
		Assert.Equal(string.Concat(lines.Select(l => l + "\n")), shown);
	}

	[Fact]
	public void DialogsAreRoutedInOrOutOfGameAndAButtonWithoutTextIsHidden()
	{
		int thanks = 0;
		// An empty negative text hides that button; the callback counts presses of Thanks.
		GlobalMessageManager.Get().SendInGameGlobalMessage("Token", "A new block", "Thanks", string.Empty, () => thanks++);
		UIGloabalMessaging inGame = m_messaging.m_inGameGlobalMessagingUI;
		Assert.True(inGame.gameObject.activeSelf);
		Assert.False(OutGame.gameObject.activeSelf);
		Assert.Equal("A new block", inGame.messageText.text);
		Assert.True(inGame.positiveButton.activeSelf);
		Assert.False(inGame.negativeButton.activeSelf);

		inGame.PositiveButton();
		Assert.False(inGame.gameObject.activeSelf);
		Assert.Equal(1, thanks);
		// A button without a callback only closes the dialog.
		GlobalMessageManager.Get().SendOutGameGlobalMessage("Title", "Text", "OK", "Back");
		OutGame.NegativeButton();
		Assert.False(OutGame.gameObject.activeSelf);
		Assert.Equal(1, thanks);
	}

	/// <summary>The Menu scene as it is built: title, five buttons with labels and the version label.</summary>
	static void MenuScene()
	{
		// Built inactive and activated once all of MainMenuManager's fields are set.
		EngineHost.RegisterScene("Menu", () =>
		{
			GameObject root = new GameObject("Menu");
			root.SetActive(false);
			MainMenuManager menu = root.AddComponent<MainMenuManager>();
			menu.title = Label("Title", root.transform).gameObject;
			menu.resumeButton = Button("Resume", root.transform);
			menu.newGameButton = Button("NewGame", root.transform);
			menu.optionsButton = Button("Options", root.transform);
			menu.creditsButton = Button("Credits", root.transform);
			menu.exitButton = Button("Exit", root.transform);
			menu.versionText = Label("Version", root.transform).gameObject;
			root.SetActive(true);
		});
		// A Menu BGM track with 44100 samples at 44100 Hz, one second of mono audio, which the
		// menu is expected to play.
		AudioManager.instance.tracks.Add(new AudioTrack("Menu", AudioClip.Create("menu", 44100, 1, 44100, false), TRACK_TYPE.BGM));
	}

	static string LabelOf(string name)
	{
		// GameObject.Find only finds active objects, then the first Text on it or its children is
		// read.
		return GameObject.Find(name).GetComponentInChildren<Text>().text;
	}

	[Fact]
	public void TheMenuWithoutASaveHidesResumeAndMovesTheButtonsUp()
	{
		MenuScene();
		// GAME is added so the test can check that opening the menu removes it.
		InputManager.AddInputContext(InputContext.GAME);
		SceneManager.OpenScene(null, false, SCENES.Menu);
		TestWorld.Step(3);

		MainMenuManager menu = GameObject.Find("Menu").GetComponent<MainMenuManager>();
		Assert.False(menu.resumeButton.activeSelf);
		// Without a save the buttons move up to 35 x 720 / 768 = 32.8125.
		Assert.Equal(35f * 720f / 768f, menu.newGameButton.transform.position.y, 3);
		Assert.Equal(35f * 720f / 768f, menu.exitButton.transform.position.y, 3);
		Assert.Equal("Cat City", LabelOf("Title"));
		Assert.Equal("New Game", LabelOf("NewGame"));
		Assert.Equal("1.3", LabelOf("Version"));
		Assert.Equal(InputContext.MENU, InputManager.GetCurrentContext());
		Assert.False(InputManager.HasContext(InputContext.GAME));
		AudioSource music = AudioManager.instance.GetComponentsInChildren<AudioSource>().Single(s => s.gameObject.name == "BGM");
		// The BGM source plays the clip from the Menu track.
		Assert.True(music.isPlaying);
		Assert.Equal("menu", music.clip.name);
	}

	[Fact]
	public void TheMenuWithASaveShowsResumeInPlace()
	{
		// A default save is enough for Resume to show.
		SaveFile.Instance.Save();
		MenuScene();
		SceneManager.OpenScene(null, false, SCENES.Menu);
		TestWorld.Step(3);

		MainMenuManager menu = GameObject.Find("Menu").GetComponent<MainMenuManager>();
		Assert.True(menu.resumeButton.activeSelf);
		Assert.Equal("Resume", LabelOf("Resume"));
		// With a save, New Game stays at y 0 instead of moving up.
		Assert.Equal(0f, menu.newGameButton.transform.position.y, 3);
	}
}
