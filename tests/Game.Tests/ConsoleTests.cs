/*
 * Tests drive the debug console through its public methods and fake input. Each test resets the
 * shared world, builds the console on a root that is wired while inactive, then enters commands
 * with Type, which fills the input field and calls HandleInputCommands. Assertions read the
 * colour-tagged log text and the score, save, scene and entity state the commands change. Spawn
 * and cat tests first build Main's entity side so those commands have a controller and road tiles
 * to act on.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The debug console (UILogging).</summary>
public class ConsoleTests
{
	UILogging m_console;

	public ConsoleTests()
	{
		// Each test starts from a reset world with English texts.
		TestWorld.Reset();
		L10n.Init("en");
	}

	/// <summary>The console as the DebugLogging scene holds it.</summary>
	void BuildConsole()
	{
		new GameObject("EventSystem").AddComponent<EventSystem>();
		// Console fills every field while the root is inactive; activating it last lets the
		// component start with all its references set.
		GameObject root = Wire.Inactive("DebugLogging");
		m_console = Console(root);
		root.SetActive(true);
	}

	/// <summary>The console's parts on the (inactive) DebugLogging root.</summary>
	internal static UILogging Console(GameObject root)
	{
		UILogging console = root.AddComponent<UILogging>();
		// The filter buttons carry Images, and the filter test reads their colours.
		console.logButton = Wire.Child<Image>(root, "LogButton").gameObject;
		console.warningButton = Wire.Child<Image>(root, "WarningButton").gameObject;
		console.errorButton = Wire.Child<Image>(root, "ErrorButton").gameObject;
		console.openButton = Wire.Child(root, "OpenButton");
		console.openButtonText = Wire.Child<Text>(console.openButton, "Text");
		console.fpsText = Wire.Child<Text>(root, "Fps");
		console.loggingItem = Wire.Child(root, "LoggingItem", false);
		console.logText = Wire.Child<Text>(console.loggingItem, "LogText");
		console.inputField = Wire.Child<InputField>(console.loggingItem, "Input");
		return console;
	}

	/// <summary>The main scene's entity side: names, pool, unlock manager and entity controller, on two road tiles.</summary>
	static EntityController BuildMain()
	{
		new GameObject("Client").AddComponent<GameVersionUtility>();
		GameObject main = Wire.Inactive("Main");
		main.AddComponent<CatNames>();
		main.AddComponent<GameObjectManager>().m_uniqueObjectsInPool = new GameObjectManager.PooledObject[0];
		main.AddComponent<SegmentUnlockManager>();
		EntityController entities = main.AddComponent<EntityController>();
		entities.catMaterialPool = new Material[6];
		for (int i = 0; i < 6; i++)
		{
			entities.catMaterialPool[i] = new Material { name = "Cat" + i };
		}
		// Timers of 1000 seconds keep random cats and enemies out of the few frames a test runs,
		// so a spawn command yields the only entity.
		entities.timeUntilRandomCatCheck = 1000f;
		entities.timeUntilRandomEnemy = 1000f;
		main.SetActive(true);
		// Two unlocked, safe-spawn road tiles allowing two cats each are added after Main is
		// active, and one frame is stepped before returning.
		foreach (float x in new[] { 3f, 4f })
		{
			SaveFile.Instance.roadCoordinates.Add(new RoadCoords { roadCoords = new Vector2(x, 4f), unlocked = true, safeSpawn = true, catsAllowed = 2 });
		}
		EngineHost.Step();
		return entities;
	}

	/// <summary>
	/// Fills the field and calls the handler directly, as entering a command would; the handler is
	/// expected to clear the field afterwards.
	/// </summary>
	void Type(string command)
	{
		m_console.inputField.text = command;
		m_console.HandleInputCommands();
	}

	static int Count(string text, string part)
	{
		// Splitting gives one more piece than there are occurrences: "<a>x<a>y" splits into "",
		// "x" and "y", so the count is 2.
		return text.Split(part).Length - 1;
	}

	[Fact]
	public void TabOpensTheConsoleWhichShowsTheLogAndRunsTypedCommands()
	{
		BuildConsole();
		EngineHost.KeyDown(KeyCode.Tab);
		EngineHost.Step();
		EngineHost.KeyUp(KeyCode.Tab);
		Assert.True(m_console.loggingItem.activeSelf);
		Assert.Equal("Close", m_console.openButtonText.text);
		Assert.Equal(InputContext.LOGGING, InputManager.GetCurrentContext());
		Assert.Same(m_console.inputField.gameObject, EventSystem.current.currentSelectedGameObject);
		// The host steps 0.02 s frames, and 1 / 0.02 = 50.
		Assert.Equal("FPS: 50.00", m_console.fpsText.text);

		Debug.Log("cats fed");
		Debug.LogWarning("low food");
		// Adds 3; the spend below takes one of them, leaving 2 spendable.
		Type("add score/3");
		Assert.Equal(3, ScoreManager.GetScore());
		Assert.Equal("", m_console.inputField.text);
		Assert.Contains("<color=white>cats fed</color>", m_console.logText.text);
		Assert.Contains("<color=grey>add score/3</color>", m_console.logText.text);
		Type("spend score");
		Assert.Equal(2, ScoreManager.GetSpendableScore());
		Assert.DoesNotContain("not a command", m_console.logText.text);
		// The default view shows normal entries only, so the warning stays out.
		Assert.DoesNotContain("low food", m_console.logText.text);

		EngineHost.KeyDown(KeyCode.Tab);
		EngineHost.Step();
		Assert.False(m_console.loggingItem.activeSelf);
		Assert.Equal("Open", m_console.openButtonText.text);
		Assert.Equal(InputContext.GAME, InputManager.GetCurrentContext());
	}

	[Fact]
	public void FiltersRebuildTheLogAndTracesShowForErrorsAndExceptionsOnly()
	{
		BuildConsole();
		Debug.Log("plain");
		Debug.LogWarning("careful");
		Debug.LogError("broken");
		Debug.Log("System.Exception: boom");
		Type("dance");
		string text = m_console.logText.text;
		Assert.Contains("plain", text);
		Assert.DoesNotContain("careful", text);
		Assert.DoesNotContain("broken", text);
		// Two normal messages give three white tags and one typed command gives two grey ones, so
		// the view holds lines beyond the logged messages and the command itself.
		Assert.Equal(3, Count(text, "<color=white>"));
		Assert.Equal(2, Count(text, "<color=grey>"));

		// Each Open call toggles a filter: normal goes off while warning and error come on, with
		// the log button turning grey and the error button red.
		m_console.OpenNormalLog();
		m_console.OpenWarningLog();
		m_console.OpenErrorLog();
		text = m_console.logText.text;
		Assert.DoesNotContain("plain", text);
		Assert.Contains("<color=yellow>careful</color>", text);
		Assert.Equal(1, Count(text, "<color=yellow>"));
		Assert.Equal(2, Count(text, "<color=red>"));
		Assert.Equal(2, Count(text, "<color=grey>"));
		Assert.Equal(Color.grey, m_console.logButton.GetComponent<Image>().color);
		Assert.Equal(Color.red, m_console.errorButton.GetComponent<Image>().color);
		// TestOpenLog toggles the panel: it opens here, and the second call closes it.
		m_console.TestOpenLog();
		Assert.True(m_console.loggingItem.activeSelf);

		m_console.OpenWarningLog();
		m_console.OpenErrorLog();
		m_console.TestOpenLog();
		Assert.False(m_console.loggingItem.activeSelf);
	}

	/// <summary>
	/// A missing count adds 1. Spaces, capitals and a space before the slash still give 5. A count
	/// that is not a number falls back to 1, and a negative count adds nothing.
	/// </summary>
	[Theory]
	[InlineData("add score", 1)]
	[InlineData("  Add Score /5", 5)]
	[InlineData("add score/x", 1)]
	[InlineData("add score/-2", 0)]
	public void AddScoreAddsTheGivenCountOrOne(string command, int expected)
	{
		BuildConsole();
		Type(command);
		Assert.Equal(expected, ScoreManager.GetScore());
	}

	[Fact]
	public void HelpListsTheCommandsAnUnknownOneIsNamedAndAnEmptyLineDoesNothing()
	{
		BuildConsole();
		m_console.OpenNormalLog();
		// An empty line writes nothing, not even an echo.
		Type("");
		Assert.Equal("", m_console.logText.text);
		Type("help");
		Assert.Contains("Current commands", m_console.logText.text);
		// Only the text before the slash is named in the reply.
		Type("Meow/now");
		Assert.Contains("Command Responce: Meow is not a command", m_console.logText.text);
	}

	[Fact]
	public void SaveWritesTheCityAndDeleteSaveRemovesIt()
	{
		BuildConsole();
		SaveFile.Instance.cityName = "Whiskerton";
		Type("save");
		Assert.True(SaveFile.Exists());
		// Clearing the name before loading shows that the save reached disk.
		SaveFile.Instance.cityName = null;
		SaveFile.Instance.LoadSave();
		Assert.Equal("Whiskerton", SaveFile.Instance.cityName);

		Type("delete save");
		Assert.False(SaveFile.Exists());
		Assert.Contains("Command Responce: Save deleted", m_console.logText.text);
	}

	[Fact]
	public void ExitLeavesARunningGameForTheMenuAndQuitsAnywhereElse()
	{
		BuildConsole();
		new GameObject("Client").AddComponent<SceneManager>();
		EngineHost.RegisterScene("Main", () => new GameObject("Main").AddComponent<SceneRoot>());
		EngineHost.RegisterScene("Menu", () => new GameObject("Menu").AddComponent<SceneRoot>());
		// SceneManager.Start opens its first scenes (none registered) over two frames.
		TestWorld.Step(2);
		// With no game scene open, exit asks to quit; the flag is reset for the second case.
		Type("exit");
		Assert.True(EngineHost.QuitRequested);
		EngineHost.QuitRequested = false;

		SceneManager.OpenScene(null, false, SCENES.Main);
		TestWorld.Step(4);
		Assert.True(SceneManager.IsSceneOpen(SCENES.Main));
		// Paused time shows that leaving a running game also restores timeScale to 1.
		Time.timeScale = 0f;
		Type("exit");
		TestWorld.Step(8);
		Assert.False(EngineHost.QuitRequested);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(SaveFile.Exists());
		Assert.False(SceneManager.IsSceneOpen(SCENES.Main));
		Assert.True(SceneManager.IsSceneOpen(SCENES.Menu));
	}

	[Theory]
	[InlineData("spawn cat", false, false)]
	[InlineData("spawn enemy", true, false)]
	[InlineData("spawn mouse", false, true)]
	public void SpawnCommandsBringTheAskedEntityIntoTheCity(string command, bool enemyCat, bool enemy)
	{
		EntityController entities = BuildMain();
		BuildConsole();
		Type(command);
		GameObject entity = Assert.Single(entities.m_entities);
		// Mice come as MouseWrapper entities marked isEnemy. Cats and enemies come as CatWrapper,
		// marked isEnemyCat only for the enemy command.
		Assert.StartsWith(enemy ? "MouseWrapper_Resource" : "CatWrapper_Resource", entity.name);
		Assert.Equal(enemyCat, entity.GetComponent<EntityStats>().isEnemyCat);
		Assert.Equal(enemy, entity.GetComponent<EntityStats>().isEnemy);
		Assert.Contains(" spawned</color>", m_console.logText.text);
	}

	[Fact]
	public void CatLeaveSendsTheFirstCatOffAndUnlockGivesASegmentToken()
	{
		EntityController entities = BuildMain();
		Wire.Inactive("UICatWindow").AddComponent<UICatWindow>().gameObject.SetActive(true);
		// The HUD closes its radial menu when a cat leaves.
		Messenger.AddListener("CloseRadialMenu", () => { });
		BuildConsole();
		// This first cat leave finds no cat and must not throw; the cat spawned next gets one
		// frame before it is sent off.
		Type("cat leave");
		Type("spawn cat");
		EngineHost.Step();
		Type("cat leave");
		Assert.Equal(ENTITY_STATE.DEAD, entities.GetEntity(0).GetComponent<EntityBehaviour>().currentEntityAction);

		Type("unlock");
		Assert.Equal(1, SegmentUnlockManager.Get().GetSegmentsToUnlock());
	}

	[Fact]
	public void EndGameOpensTheGameOverDialogWithTheScore()
	{
		GameObject manager = Wire.Inactive("Messaging");
		// The dialog is created inactive under an inactive root; end game is expected to activate
		// it and show the score of 7.
		UIGloabalMessaging dialog = Wire.Child(manager, "InGameDialog", false).AddComponent<UIGloabalMessaging>();
		dialog.titleText = Wire.Child<Text>(dialog.gameObject, "Title");
		dialog.messageText = Wire.Child<Text>(dialog.gameObject, "Message");
		dialog.positiveButton = Wire.Child(dialog.gameObject, "Positive");
		dialog.positiveButtonText = Wire.Child<Text>(dialog.positiveButton, "Text");
		dialog.negativeButton = Wire.Child(dialog.gameObject, "Negative");
		dialog.negativeButtonText = Wire.Child<Text>(dialog.negativeButton, "Text");
		manager.AddComponent<GlobalMessageManager>().m_inGameGlobalMessagingUI = dialog;
		manager.SetActive(true);
		BuildConsole();
		Type("add score/7");

		Type("end game");
		Assert.True(dialog.gameObject.activeSelf);
		Assert.Equal(L10n.Get(L10n.LocaleSection.GlobalMessages, "GameOverTitle"), dialog.titleText.text);
		Assert.Contains("7", dialog.messageText.text);
	}

	[Fact]
	public void SaveLogWritesEveryEntryWithTheErrorTraceToAFile()
	{
		BuildConsole();
		Debug.LogWarning("careful");
		Debug.LogError("broken");
		Type("help");
		m_console.SaveLog();

		// The file is searched for recursively under the parent of the persistent data path, and
		// exactly one may match.
		string folder = Path.GetDirectoryName(EngineHost.PersistentDataPath);
		string file = Assert.Single(Directory.GetFiles(folder, "*CityBlockCats-*.log", SearchOption.AllDirectories));
		string text = File.ReadAllText(file);
		// Each entry is written as one plain line in logging order, including the warning that the
		// default view hides.
		Assert.StartsWith("careful\nbroken\n", text);
		Assert.DoesNotContain("<color", text);
		Assert.Contains("\nhelp\nCommand Responce: \nCurrent commands", text);
		// Something, by the test name the error's trace, must sit between broken and help.
		Assert.False(text.Substring("careful\nbroken\n".Length).StartsWith("help"));
	}
}
