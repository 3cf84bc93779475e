/*
 * Plays the game from a lone Client object through its real scene flow and checks what the player
 * would see. RegisterScenes gives EngineHost a builder for each scene name, and SceneManager opens
 * and closes scenes as the game asks. The test then steps frames, feeds touches, mouse clicks,
 * keys and button calls, and checks scene state, tutorial tasks, score, the save and the resume.
 * Scenes must be registered before the Client is created, because its SceneManager starts the flow
 * on the next frames.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The whole game through the stand-in as Unity runs it: the start's Client object, every scene the flow
/// opens built the way its Unity scene is wired, with all the game's parts and no stand-in listeners.
/// </summary>
public class WholeGameTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts from an emptied engine, a new
	/// data folder and reset game statics.
	/// </summary>
	public WholeGameTests()
	{
		TestWorld.Reset();
	}

	/// <summary>Registers a scene whose root (named like the scene) is wired while inactive.</summary>
	static void Scene(SCENES scene, Action<GameObject> wire)
	{
		// The builder runs when the game opens the scene. Wiring happens before SetActive(true),
		// so the components are set up before the root becomes active.
		EngineHost.RegisterScene(scene.ToString(), () =>
		{
			GameObject root = Wire.Inactive(scene.ToString());
			wire(root);
			root.SetActive(true);
		});
	}

	/// <summary>
	/// Adds a named child with a T component, runs CatCity.Fill on that component, and returns it.
	/// </summary>
	static T Filled<T>(GameObject parent, string name) where T : Component
	{
		T c = Wire.Child<T>(parent, name);
		CatCity.Fill(c);
		return c;
	}

	static void RegisterScenes()
	{
		Scene(SCENES.DebugLogging, root => ConsoleTests.Console(root));
		Scene(SCENES.Splash, root => CatCity.Fill(root.AddComponent<SplashScene>()));
		Scene(SCENES.Menu, root =>
		{
			CatCity.Fill(root.AddComponent<MainMenuManager>());
			Wire.Child<UIMenu>(root, "UIMenu");
			root.AddComponent<GenericKeybindings>();
		});
		Scene(SCENES.Messaging, root =>
		{
			GameObject messaging = MenuTests.Messaging().gameObject;
			messaging.name = "Dialogs";
			messaging.transform.SetParent(root.transform, false);
			root.AddComponent<SceneRoot>();
		});
		Scene(SCENES.Loading, root =>
		{
			LoadingScene loading = root.AddComponent<LoadingScene>();
			CatCity.Fill(loading);
			CatCity.Fill(loading.loadingScript);
		});
		// Main and Hud are registered by plain name. The SaveGameTests builders create the scene,
		// and the lambda adds this test's extra pieces to it.
		EngineHost.RegisterScene("Main", () => SaveGameTests.BuildMain(main =>
		{
			main.AddComponent<RadialSelector>();
			main.AddComponent<AutoSaver>().saveIntervalSeconds = 20;
			CameraController rig = main.GetComponentsInChildren<CameraController>(true)[0];
			rig.localView = new Vector3(0f, 8f, -8f);
			rig.mapView = new Vector3(0f, 40f, 0f);
			// The camera starts at the rig's localView offset, the same Vector3 the rig is given
			// just above.
			main.GetComponentsInChildren<Camera>(true)[0].transform.localPosition = rig.localView;
		}));
		EngineHost.RegisterScene("Hud", () => SaveGameTests.BuildHud((hudRoot, hud) =>
		{
			Wire.Child<EventSystem>(hudRoot, "EventSystem");
			GameObject radial = new GameObject("RadialMenu");
			radial.AddComponent<RectTransform>();
			radial.AddComponent<UIRadialMenu>();
			// The radial menu is kept as a prefab that hud.radialMenu points at. After a click on
			// a cat, FindObjectOfType<UIRadialMenu> later finds one.
			EngineHost.MakePrefab(radial);
			hud.radialMenu = radial;
			UITaskWindow tasks = TaskTests.BuildWindow(hudRoot.transform);
			UICatWindow cats = Filled<UICatWindow>(hudRoot, "UICatWindow");
			// The cat window and its stat menu start hidden. The test later expects both open
			// after StatButton.
			cats.catWindow.SetActive(false);
			cats.statMenu.gameObject.SetActive(false);
			CatCity.Fill(cats.statMenu);
			cats.statMenu.updateTickTime = 0.5f;
			UINotifications notes = hud.notificationComponent;
			hud.windowsToManage.Add(new windowItem { type = windowEnum.TASK, window = tasks.taskWindow, component = tasks });
			hud.windowsToManage.Add(new windowItem { type = windowEnum.NOTIFICATION, window = notes.notificationWindow, component = notes });
			hud.windowsToManage.Add(new windowItem { type = windowEnum.CATS, window = cats.catWindow, component = cats });
			TutorialTests.BuildTutorial(hudRoot.transform);
		}));
	}

	/// <summary>
	/// Checks done before each step and again at the end. A condition already true returns true
	/// without stepping, and one still false after the frame limit returns false.
	/// </summary>
	static bool Until(Func<bool> done, int frames = 600)
	{
		for (int i = 0; i < frames && !done(); i++)
		{
			EngineHost.Step();
		}
		return done();
	}

	/// <summary>
	/// Single throws when no task or more than one task has the name, so a missing or duplicated
	/// task fails the test.
	/// </summary>
	static Task Task(string name)
	{
		return TaskManager.Get().GetAllTasks().Single(t => t.taskName == name);
	}

	/// <summary>Where the main camera shows a point (the inverse of Camera.ScreenPointToRay, 60 degrees high).</summary>
	static Vector3 OnScreen(Vector3 point)
	{
		// Maps the point into camera space and divides x and y by depth times tan 30°, half the
		// 60° view, then scales the range [-1, 1] to pixels. Example: a point straight ahead, d =
		// (0, 0, 5), lands at (width/2, height/2).
		Vector3 d = Camera.main.transform.InverseTransformPoint(point);
		float h = (float)Math.Tan(Math.PI / 6);
		return new Vector3((d.x / (d.z * h * Camera.main.aspect) + 1f) / 2f * Screen.width, (d.y / (d.z * h) + 1f) / 2f * Screen.height, 0f);
	}

	[Fact]
	public void ANewCityIsPlayedFromTheSplashThroughItsFirstTasksLeftForTheMenuAndResumed()
	{
		RegisterScenes();
		GameObject client = new GameObject("Client");
		client.AddComponent<GameVersionUtility>().versionString = "1.3";
		client.AddComponent<SceneManager>().firstScene = SCENES.Splash;

		// Splash hands over to Menu, and Messaging stays open beside it.
		Assert.True(Until(() => SceneManager.IsSceneOpen(SCENES.Menu) && !SceneManager.IsSceneOpen(SCENES.Splash)));
		Assert.True(SceneManager.IsSceneOpen(SCENES.Messaging));
		Assert.Equal("New Game", GameObject.Find("newGameButton").GetComponent<Text>().text);
		Assert.False(GameObject.Find("Menu").GetComponent<MainMenuManager>().resumeButton.activeSelf);
		TestWorld.Step(5);

		UnityEngine.Object.FindObjectOfType<UIMenu>().NewGame();
		// During loading the Hud opens while Loading is still up, and Loading closes only
		// afterwards.
		Assert.True(Until(() => SceneManager.IsSceneOpen(SCENES.Loading)));
		Assert.False(SceneManager.IsSceneOpen(SCENES.Menu));
		Assert.True(Until(() => SceneManager.IsSceneOpen(SCENES.Hud)));
		Assert.True(SceneManager.IsSceneOpen(SCENES.Loading));
		UITutorial tutorial = GameManager.s_UITutorialIInfo;
		Assert.True(Until(() => !SceneManager.IsSceneOpen(SCENES.Loading)));
		Assert.True(tutorial.IsOpen());
		// While the tutorial is open, time is stopped. Clicking Next until it closes must bring
		// timeScale back to 1.
		Assert.Equal(0f, Time.timeScale);
		while (tutorial.IsOpen())
		{
			tutorial.NextButtonClicked();
		}
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(InputContext.GAME, InputManager.GetCurrentContext());
		// A new city has no unlock token, so no segment is offered.
		Assert.DoesNotContain(SegmentUnlockManager.Get().m_segmentUnlockUIItems, w => w.unlockedImage.activeSelf);

		// The first task is under way; a drag on the city pans the camera and completes it.
		Assert.True(Task("TaskMoveCamera").inProgress);
		Assert.Equal(0, ScoreManager.GetScore());
		CameraController rig = GameManager.s_CameraManager;
		Vector3 start = rig.transform.position;
		// One Moved touch with a 40-pixel horizontal delta is fed for a single frame. The touches
		// are then cleared so the drag does not repeat.
		EngineHost.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(100f, 100f), deltaPosition = new Vector2(40f, 0f) });
		EngineHost.Step();
		EngineHost.SetTouches();
		Assert.NotEqual(start, rig.transform.position);
		Assert.True(Task("TaskMoveCamera").complete);
		Assert.True(Task("TaskRotateCamera").inProgress);
		// Each finished task here adds 5 to the score: 0, 5, 10, 15, 20.
		Assert.Equal(5, ScoreManager.GetScore());

		// The HUD's rotate button turns the view; once the turn is done the next two tasks start.
		GameManager.s_UIHud.RotateCameraViewLeft();
		Assert.True(Until(() => Task("TaskRotateCamera").complete, 100));
		Assert.True(Task("TaskClickCat").inProgress && Task("TaskMapCamera").inProgress);
		Assert.Equal(10, ScoreManager.GetScore());
		TestWorld.Step(20);
		Assert.Equal("10", GameObject.Find("spendableScore").GetComponent<Text>().text);

		// A click released over a cat opens its radial menu through the selector.
		EntityController cats = EntityController.Get();
		GameObject cat = cats.m_entities.First(c => c.tag == "Selectable");
		// The button goes down for one frame. The pointer then moves to the cat's screen point
		// before release, so the click ends over the cat.
		EngineHost.MouseDown(0);
		EngineHost.Step();
		EngineHost.MousePosition = OnScreen(cat.transform.position);
		EngineHost.MouseUp(0);
		EngineHost.Step();
		UIRadialMenu menu = UnityEngine.Object.FindObjectOfType<UIRadialMenu>();
		Assert.NotNull(menu);
		Assert.Same(cat.GetComponent<CatComponentCallback>(), menu.GetCatComponent());
		Assert.Same(cat.transform, rig.Target);
		Assert.True(Task("TaskClickCat").complete);
		Assert.True(Task("TaskOpenStatMenu").inProgress);
		Assert.Equal(15, ScoreManager.GetScore());

		// Its stat button opens the cat window on the cat's stats, the next task.
		menu.StatButton();
		TestWorld.Step(30);
		UICatWindow window = GameManager.s_UICatWindow;
		string name = cat.GetComponent<EntityStats>().GetName();
		Assert.True(window.Open && window.StatOpen);
		Assert.Equal(name, window.statMenu.catname.text);
		Assert.Contains(name, window.catListText.text);
		Assert.True(Task("TaskOpenStatMenu").complete && Task("TaskFeed").inProgress);
		Assert.Equal(20, ScoreManager.GetScore());

		// Back to the menu by the console, then resume: the same city comes back.
		string city = SaveFile.Instance.cityName;
		Assert.Contains(city, CatNames.cityNames);
		int population = cats.m_entities.Count;
		// Tab opens the debug console; its exit command leaves for the menu.
		UILogging console = UnityEngine.Object.FindObjectOfType<UILogging>();
		// Tab is held for one frame only, which is enough to switch the input context to LOGGING.
		EngineHost.KeyDown(KeyCode.Tab);
		EngineHost.Step();
		EngineHost.KeyUp(KeyCode.Tab);
		Assert.Equal(InputContext.LOGGING, InputManager.GetCurrentContext());
		console.inputField.text = "exit";
		console.HandleInputCommands();
		// The console's exit command has to close Main and reopen Menu, and the resume button must
		// now show.
		Assert.True(Until(() => SceneManager.IsSceneOpen(SCENES.Menu) && !SceneManager.IsSceneOpen(SCENES.Main)));
		Assert.True(GameObject.Find("Menu").GetComponent<MainMenuManager>().resumeButton.activeSelf);
		TestWorld.Step(5);
		UnityEngine.Object.FindObjectOfType<UIMenu>().PlayGame();
		Assert.True(Until(() => SceneManager.IsSceneOpen(SCENES.Hud) && !SceneManager.IsSceneOpen(SCENES.Loading)));
		Assert.False(SceneManager.IsSceneOpen(SCENES.Menu));
		Assert.Equal(city, SaveFile.Instance.cityName);
		Assert.Equal(population, EntityController.Get().m_entities.Count);
		Assert.Equal(20, ScoreManager.GetScore());
		Assert.True(Task("TaskOpenStatMenu").complete && Task("TaskFeed").inProgress);
		Assert.False(GameManager.s_UITutorialIInfo.IsOpen());
		TestWorld.Step(50);

		// No log line may begin with a word ending in "Exception" followed by ": ".
		Assert.DoesNotContain(EngineHost.Log, line => Regex.IsMatch(line, @"^\w+Exception: "));
	}
}
