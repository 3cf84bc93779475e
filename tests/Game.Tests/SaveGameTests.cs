/*
 * Tests run the whole save cycle. StartGame registers builders for the Main and Hud scenes and
 * starts the client's SceneManager. GameManager then opens a new or resumed game, and City
 * captures the visible state as strings, so the state before exit can be compared with the state
 * after resume. The other tests drive SaveFile directly at its XML path: saving from the menu,
 * deleting, invalid files and tier rules, then the loading screen's name and cat count, and the
 * AutoSaver's timing and interval limits. The resume test resets the world partway through and
 * writes the saved bytes back, so only the file carries state across.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The save game: SaveFile through the Main and Hud scenes GameManager opens (with the save and
/// restore of tasks and notifications), the loading screen and the AutoSaver.
/// </summary>
public class SaveGameTests
{
	/// <summary>
	/// The XML save file under the engine host's persistent data path; tests copy its bytes to
	/// carry a save across TestWorld.Reset.
	/// </summary>
	static string SavePath
	{
		get { return EngineHost.PersistentDataPath + "\\Save\\Save.xml"; }
	}

	/// <summary>
	/// Set by the UpdateTaskText listener registered in StartGame; Until polls it to know that the
	/// task manager has loaded its tasks.
	/// </summary>
	bool m_tasksLoaded;

	public SaveGameTests()
	{
		TestWorld.Reset();
		L10n.Init("en");
	}

	static GameObject Prefab(string name)
	{
		// Each building prefab gets a 1×1 footprint and mesh bounds one unit tall, resting on the
		// ground.
		GameObject go = new GameObject(name);
		go.AddComponent<MeshRenderer>().localBounds = new Bounds(new Vector3(0f, 0.5f, 0f), new Vector3(0.5f, 1f, 0.5f));
		BuildingSizeComponent size = go.AddComponent<BuildingSizeComponent>();
		size.x = size.z = 1;
		EngineHost.MakePrefab(go);
		return go;
	}

	static GameObject[] Set(string name, int count = 1)
	{
		// Builds count prefabs named with an index suffix; Set("Road", 4) gives Road0 through
		// Road3.
		return Enumerable.Range(0, count).Select(i => Prefab(name + i)).ToArray();
	}

	/// <summary>The Main scene: map with its prefabs, cats, segment manager and view, the camera rig; wire adds more parts.</summary>
	internal static void BuildMain(Action<GameObject> wire = null)
	{
		GameObject main = Wire.Inactive("Main");
		main.AddComponent<MainScene>();
		// An empty pool list, so the object manager starts with nothing pooled.
		main.AddComponent<GameObjectManager>().m_uniqueObjectsInPool = new GameObjectManager.PooledObject[0];
		main.AddComponent<CatNames>();
		main.AddComponent<SegmentUnlockManager>();
		main.AddComponent<SegmentViewManager>();
		MapGenerator map = main.AddComponent<MapGenerator>();
		map.segmentSize = 15;
		map.parkChance = 20;
		map.lockMaterial = new Material { name = "Lock" };
		map.roads = Set("Road", 4);
		map.fillerBuildings = Set("Filler", 4);
		map.largeBuildings = Set("Large");
		map.mediumBuildings = Set("Medium");
		map.poiBuildings = Set("Poi");
		map.laundrettes = Set("Laundrette");
		map.pizzerias = Set("Pizzeria");
		map.foodStores = Set("FoodStore");
		map.parks = Set("Park");
		map.warehouses = Set("Warehouse");
		map.rooftopItems = Set("Rooftop", 2);
		map.barricades = Set("Barricade");
		map.clouds = Set("Cloud");
		map.UISegmentUnlockPrefab = MapTests.UnlockWidget();

		EntityController cats = main.AddComponent<EntityController>();
		cats.catMaterialPool = Enumerable.Range(0, 7).Select(i => new Material { name = "Cat" + i }).ToArray();
		// Both timers are set to a huge value and both happiness thresholds to 101, so the cat and
		// segment counts asserted later move only through the test's own calls.
		cats.timeUntilRandomCatCheck = cats.timeUntilRandomEnemy = 1e6f;
		cats.overallHappinessNeededForNewCat = cats.overallHappinessNeededForNewSegment = 101f;

		GameObject rig = Wire.Child(main, "CameraWrapper");
		rig.tag = "CameraWrapper";
		GameObject camera = Wire.Child(rig, "Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		CameraController controller = rig.AddComponent<CameraController>();
		controller.numberOfPoints = 4f;
		controller.rotateTime = 0.5f;
		controller.movementSensitivity = 2f;
		controller.cameraOffset = Wire.Child(rig, "Offset").transform;
		// Half of the 15-unit segment size, so the camera rig starts at the centre of segment
		// (0,0).
		rig.transform.position = new Vector3(7.5f, 0f, 7.5f);
		// The wire callback runs while Main is still inactive, so any parts it adds are present
		// when the scene's components start.
		if (wire != null) wire(main);
		main.SetActive(true);
	}

	/// <summary>The Hud scene: tasks, score, notifications and the HUD with its compass; wire adds more parts.</summary>
	internal static void BuildHud(Action<GameObject, UIHud> wire = null)
	{
		GameObject root = Wire.Inactive("Hud");
		root.AddComponent<HudScene>();
		TaskManager tasks = Wire.Child<TaskManager>(root, "TaskManager");
		tasks.allTasks = (TaskHolder)Resources.Load("TaskHolder");
		tasks.maxConcurrentTasks = 2;
		ScoreManager score = Wire.Child<ScoreManager>(root, "Score");
		score.scoreUIComponent = Wire.Child<UIScore>(score.gameObject, "UIScore");
		CatCity.Fill(score.scoreUIComponent);

		UINotifications notes = Wire.Child<UINotifications>(root, "UINotifications");
		CatCity.WireNotifications(notes, 10);
		// The description panel starts hidden, so the window opens on the list.
		notes.windowNotificationDesc.SetActive(false);

		UIHud hud = Wire.Child<UIHud>(root, "UIHud");
		Wire.Child<Canvas>(hud.gameObject, "Canvas");
		hud.compass = Wire.Child<RectTransform>(hud.gameObject, "Compass").gameObject;
		hud.notificationComponent = notes;
		if (wire != null) wire(root, hud);
		CatCity.Fill(hud);
		// The auto-save icon starts hidden; the AutoSaver messages show and hide it.
		hud.autoSaveIcon.SetActive(false);
		root.SetActive(true);
	}

	/// <summary>The start's client with its scene manager, the two game scenes, and stand-ins for the task
	/// window and the parts that wait for a task (what the test does not build).</summary>
	void StartGame()
	{
		EngineHost.RegisterScene("Main", () => BuildMain());
		EngineHost.RegisterScene("Hud", () => BuildHud());
		GameObject client = new GameObject("Client");
		client.AddComponent<GameVersionUtility>();
		client.AddComponent<SceneManager>();
		// Gives each task message value below TASK_C_MOVE_CAMERA an empty listener, standing in
		// for the parts that wait for a task.
		for (MessageNames.TASK_MESSAGES message = 0; message < MessageNames.TASK_MESSAGES.TASK_C_MOVE_CAMERA; message++)
		{
			Messenger.AddListener(MessageNames.EnumToString(message), () => { });
		}
		Messenger<Task, bool>.AddListener("TaskRequirementsMet", (task, done) => { });
		// Sets m_tasksLoaded on the first task-text update, which Until waits for after a game
		// opens.
		Messenger<int, bool>.AddListener("UpdateTaskText", (count, isNew) => m_tasksLoaded = true);
		m_tasksLoaded = false;
		// Two steps let the client's SceneManager start before a test asks GameManager to open a
		// game.
		TestWorld.Step(2);
	}

	/// <summary>
	/// Steps the engine up to 200 times until done holds, then returns a final check, so a
	/// condition never met yields false instead of hanging.
	/// </summary>
	static bool Until(Func<bool> done)
	{
		for (int i = 0; i < 200 && !done(); i++)
		{
			EngineHost.Step();
		}
		return done();
	}

	/// <summary>What the player sees of the city, read from the live game objects.</summary>
	static List<string> City()
	{
		SaveFile save = SaveFile.Instance;
		List<string> city = new List<string>
		{
			save.cityName + " seed " + save.Seed + " tier " + save.TiersUnlocked + " (1,0) " + save.IsSegmentUnlocked(1, 0),
			"score " + ScoreManager.GetScore() + " spent " + ScoreManager.GetScoreSpent(),
			"compass " + ((UIHud)UnityEngine.Object.FindObjectOfType(typeof(UIHud))).SaveCompassState()
				+ " camera " + GameManager.s_CameraManager.CameraRotationIndex,
		};
		// Each task adds a line with its name, completion and in-progress flags.
		city.AddRange(TaskManager.Get().GetAllTasks().Select(t => t.taskName + " " + t.complete + " " + t.inProgress));
		UINotifications notes = UINotifications.Get();
		// Pairs each notification with its fillers by index, which relies on both lists keeping
		// the same order.
		city.AddRange(notes.GetCurrentNotifications().Select((n, i) => n + " " + string.Join(",", notes.GetTemplateFillers()[i])));
		city.AddRange(EntityController.Get().m_entities.Select(cat =>
		{
			EntityStatItem stats = cat.GetComponent<EntityStats>().GetEntityStats();
			EntityStats flags = cat.GetComponent<EntityStats>();
			Vector3 at = cat.transform.position;
			// Positions use two decimals, so tiny float drift from saving and loading does not
			// break the compare.
			return string.Format("{0} {1} ({2:F2}, {3:F2}) {4} {5} kitten {6} enemy {7}/{8} {9} {10:F2} {11:F2} {12}", stats.name, cat.tag,
				at.x, at.z, cat.transform.localScale.x, stats.personality, flags.isKitten,
				flags.isEnemyCat, flags.isEnemy, stats.action, stats.fullness, stats.happiness, string.Join(",", stats.lifeEvents));
		}));
		return city;
	}

	[Fact]
	public void ACityLeftForTheMenuComesBackAsItWasWhenResumed()
	{
		StartGame();
		GameManager.NewGame();
		Assert.True(Until(() => m_tasksLoaded));
		SaveFile save = SaveFile.Instance;
		EntityController cats = EntityController.Get();
		Assert.Contains(save.cityName, CatNames.cityNames);
		// A new game starts with two cats and only segment (0,0) unlocked.
		Assert.Equal(2, cats.m_entities.Count);
		Assert.True(save.IsSegmentUnlocked(0, 0) && !save.IsSegmentUnlocked(1, 0));
		// A new game has no save file until it is saved; here that happens when the game exits.
		Assert.False(SaveFile.Exists());

		// The first task done, a segment bought (its enemy cat comes with a notice), a kitten (put in as a save
		// puts one back), the view turned (the second task), a cat gone.
		Messenger<string, bool>.Broadcast("TaskCMoveCamera", "TaskCMoveCamera", true);
		// Passing true sends the unlock messages, and the segment's enemy cat arrives with a
		// notification.
		save.UnlockSegment(1, 0, true);
		ScoreManager.SpendScore(3);
		cats.m_entities[0].GetComponent<EntityStats>().AddLifeEvent(CAT_LIFE_EVENTS.ATTACK_WIN);
		EntityStatItem kitten = cats.m_entities[0].GetComponent<EntityStats>().GetEntityStats();
		kitten.name = "Pip Whiskerby";
		kitten.kittenGrowthTimer = 500f;
		cats.SpawnEntityFromSave(new Vector3(7f, 0.3f, 5f), kitten, 0f, false, false, true);
		((UIHud)UnityEngine.Object.FindObjectOfType(typeof(UIHud))).RotateCameraViewLeft();
		// Forty steps let the camera turn (rotateTime 0.5) and the new cats settle before the
		// state is captured.
		TestWorld.Step(40);
		UINotifications.Get().AddNotification(NormalNotificationEnum.CAT_LEFT, "Tom", "hungry");
		// Four cats: the two starting cats, the segment's enemy cat and the kitten, 2 + 1 + 1.
		Assert.Equal(4, cats.m_entities.Count);
		List<string> before = City();

		// Exiting saves the game; the test waits until Main has closed before reading the file.
		GameManager.ExitGame();
		Assert.True(Until(() => !SceneManager.IsSceneOpen(SCENES.Main)));
		byte[] file = File.ReadAllBytes(SavePath);
		// Cats on a tile are not saved: a cat put back holds no tile, so a saved count would block it.
		Assert.DoesNotContain("catsOntile", System.Text.Encoding.UTF8.GetString(file));

		// Wipes the whole world and writes the saved bytes back, so the resumed city can only come
		// from the file.
		TestWorld.Reset();
		L10n.Init("en");
		File.WriteAllBytes(SavePath, file);
		// Time stands still, so the cats stay as they were put back.
		Time.timeScale = 0f;
		StartGame();
		GameManager.ResumeGame();
		Assert.True(Until(() => m_tasksLoaded));

		// Every line of the captured city must match, including cat positions, tasks,
		// notifications and the compass.
		Assert.Equal(string.Join("\n", before), string.Join("\n", City()));
		Assert.False(SaveFile.Instance.IsNewGame());
		// No road coordinate appears twice after resume.
		Assert.Equal(SaveFile.Instance.roadCoordinates.Count, SaveFile.Instance.roadCoordinates.Select(r => r.roadCoords).Distinct().Count());
	}

	[Fact]
	public void SavingWithoutTheGameKeepsTheSavedCityAndDeleteLeavesAFreshOne()
	{
		SaveFile.Instance.cityName = "Mewhaven";
		SaveFile.Instance.score = 12;
		SaveFile.Instance.UnlockSegment(0, 1, false);
		SaveFile.Instance.taskData.Add(new SerializableTaskData(1, true, false, false, false));
		SaveFile.Instance.Save();
		byte[] file = File.ReadAllBytes(SavePath);
		TestWorld.Reset();
		File.WriteAllBytes(SavePath, file);
		// A score event while no game is running; the asserts below show that the saved score of
		// 12 is kept.
		ScoreManager.UpdateScore(ScoringEvents.ADD_SCORE);

		// From the menu, no game object is there to refresh a part: the city read from the file is written back.
		SaveFile.Instance.Save();
		SaveFile.Instance.LoadSave();
		Assert.Equal("Mewhaven", SaveFile.Instance.cityName);
		Assert.Equal(12, SaveFile.Instance.score);
		Assert.True(SaveFile.Instance.IsSegmentUnlocked(0, 1));
		Assert.Single(SaveFile.Instance.taskData);
		Assert.False(SaveFile.Instance.IsNewGame());

		// Delete removes the file, and the next LoadSave gives a fresh city: no name, score 0,
		// tier 1, and only (0,0) unlocked.
		SaveFile.Delete();
		Assert.False(SaveFile.Exists());
		SaveFile.Instance.LoadSave();
		Assert.True(SaveFile.Instance.IsNewGame());
		Assert.Null(SaveFile.Instance.cityName);
		Assert.Equal(0, SaveFile.Instance.score);
		Assert.True(SaveFile.Instance.IsSegmentUnlocked(0, 0));
		Assert.False(SaveFile.Instance.IsSegmentUnlocked(0, 1));
		Assert.Equal(1, SaveFile.Instance.TiersUnlocked);
	}

	[Fact]
	public void AFileThatIsNotASaveStartsAFreshCity()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
		// A file with the wrong XML root; LoadSave logs the InvalidOperationException, starts a
		// fresh city and leaves the file in place.
		File.WriteAllText(SavePath, "<Options>not a city</Options>");

		SaveFile.Instance.LoadSave();

		Assert.True(SaveFile.Exists());
		Assert.True(SaveFile.Instance.IsNewGame());
		Assert.Empty(SaveFile.Instance.roadCoordinates);
		Assert.Contains(EngineHost.Log, line => line.Contains("InvalidOperationException"));
	}

	[Fact]
	public void UnlockingRaisesTheTierToTheSegmentsRingAndNeverLowersIt()
	{
		// Without messages nothing needs to listen.
		SaveFile.Instance.UnlockSegment(2, -1, false);
		// Segment (2,-1) lies in ring 2, so the tier rises straight to 3.
		Assert.Equal(3, SaveFile.Instance.TiersUnlocked);

		// Unlocking (1,0) twice neither lowers the tier nor adds a second entry: the three
		// segments are (0,0), (2,-1) and (1,0).
		SaveFile.Instance.UnlockSegment(1, 0, false);
		SaveFile.Instance.UnlockSegment(1, 0, false);
		Assert.Equal(3, SaveFile.Instance.TiersUnlocked);
		Assert.Equal(3, SaveFile.Instance.unlockedSegments.Count);
		Assert.True(SaveFile.Instance.IsSegmentUnlocked(2, -1));
		// Order matters: (2,-1) is unlocked, but (-1,2) is not.
		Assert.False(SaveFile.Instance.IsSegmentUnlocked(-1, 2));
	}

	/// <summary>The loading screen, opened as SceneManager opens it.</summary>
	static UILoading OpenLoadingScreen()
	{
		GameObject root = Wire.Inactive("Loading");
		LoadingScene loading = root.AddComponent<LoadingScene>();
		loading.loadingScreenAnimator = root.AddComponent<Animator>();
		UILoading text = loading.loadingScript = root.AddComponent<UILoading>();
		text.cityName = Wire.Child<Text>(root, "City");
		text.populationText = Wire.Child<Text>(root, "Population");
		text.yeartext = Wire.Child<Text>(root, "Year");
		root.SetActive(true);
		// The scene-open callbacks are left empty, since the test only reads the texts.
		loading.OnSceneOpen(name => { }, name => { });
		return text;
	}

	static SerializableEntityData Cat(bool enemyCat = false, bool rat = false, bool kitten = false)
	{
		// Builds a saved entity with default stats at the origin, flagged as an enemy cat, a rat
		// or a kitten as asked.
		return new SerializableEntityData(new EntityStatItem(), Vector3.zero, 0f, enemyCat, rat, kitten);
	}

	[Fact]
	public void TheLoadingScreenShowsTheSavedCityAndItsCatsWithoutEnemies()
	{
		SaveFile.Instance.cityName = "Tabbyford";
		// Five entries, but the population counts 3: the two cats and the kitten, without the
		// enemy cat and the rat.
		SaveFile.Instance.entityData.AddRange(new[] { Cat(), Cat(), Cat(kitten: true), Cat(enemyCat: true), Cat(rat: true) });
		SaveFile.Instance.Save();
		// The name in memory is cleared, so the name shown must come from the saved file.
		SaveFile.Instance.cityName = null;

		UILoading text = OpenLoadingScreen();

		Assert.Equal("Tabbyford", text.cityName.text);
		Assert.Equal("Population: 3 cats", text.populationText.text);
		Assert.Equal(DateTime.Now.Year.ToString(), text.yeartext.text);
	}

	[Fact]
	public void TheLoadingScreenOfANewCityShowsAPlaceholderNameAndItsTwoFirstCats()
	{
		UILoading text = OpenLoadingScreen();

		// With no save the screen shows a placeholder name and two cats, matching the two cats a
		// new game starts with.
		Assert.Equal("Your new city", text.cityName.text);
		Assert.Equal("Population: 2 cats", text.populationText.text);
	}

	AutoSaver AutoSaver(int seconds, List<string> icon)
	{
		// Each listener records the game time of the icon message, which gives the timeline
		// checked below.
		Messenger.AddListener("ShowAutoSaveIcon", () => icon.Add("show " + Time.time));
		Messenger.AddListener("HideAutoSaveIcon", () => icon.Add("hide " + Time.time));
		GameObject go = Wire.Inactive("Main");
		AutoSaver saver = go.AddComponent<AutoSaver>();
		saver.saveIntervalSeconds = seconds;
		go.SetActive(true);
		return saver;
	}

	[Fact]
	public void TheAutoSaverSavesOnceAnIntervalHasPassedAndHidesItsIconThreeSecondsLater()
	{
		List<string> icon = new List<string>();
		AutoSaver(20, icon);
		SaveFile.Instance.cityName = "Clawbridge";

		// Twenty one-second steps are not enough; the save lands on the 21st step, at time 21.
		TestWorld.Step(20, 1f);
		Assert.False(SaveFile.Exists());
		TestWorld.Step(1, 1f);
		Assert.True(SaveFile.Exists());
		TestWorld.Step(3, 1f);
		Assert.Equal(new[] { "show 21" }, icon);
		// The icon shown at time 21 is hidden at time 25.
		TestWorld.Step(1, 1f);
		Assert.Equal(new[] { "show 21", "hide 25" }, icon);

		SaveFile.Delete();
		// The AutoSaver keeps running after Delete and saves again one interval later, with the
		// city name set earlier.
		TestWorld.Step(21, 1f);
		Assert.True(SaveFile.Exists());
		SaveFile.Instance.LoadSave();
		Assert.Equal("Clawbridge", SaveFile.Instance.cityName);
	}

	[Theory]
	[InlineData(14, "Save interval too short")]
	[InlineData(-1, "Save interval is less then zero")]
	public void AnIntervalUnderFifteenSecondsNeverSaves(int seconds, string warning)
	{
		List<string> icon = new List<string>();
		AutoSaver(seconds, icon);

		TestWorld.Step(60, 1f);

		Assert.False(SaveFile.Exists());
		Assert.Empty(icon);
		Assert.Contains(EngineHost.Log, line => line.Contains(warning));
	}
}
