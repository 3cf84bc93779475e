/*
 * Tests of cat spawning, city growth, needs, happiness, personality, passives, kittens and
 * leaving, plus CatCity, the fixture all three test classes share. CatCity.Build creates a minimal
 * scene. It first puts a U of road tiles in the save, then builds the camera rig, the managers and
 * the UI objects. Each object is created inactive, wired, and only then activated, so its startup
 * code sees the wired fields; Build ends by stepping one frame. Load restores a cat from a stat
 * record and Spawn uses the controller's spawn types, both stepping one frame before returning the
 * newest entity. Until steps 0.1 s frames until a condition holds, and Notices reads the current
 * notification list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Cats: EntityController spawning and city growth, EntityStats needs, happiness, personality,
/// passives, kittens and leaving, names from the NameBank. The shared city is CatCity below.
/// </summary>
public class CatTests
{
	EntityController Entities { get { return CatCity.Entities; } }

	public CatTests()
	{
		TestWorld.Reset();
		CatCity.Build();
	}

	[Fact]
	public void ACityKeptHappyLongEnoughGainsACatAndASegmentToken()
	{
		CatCity.Spawn();
		// Build sets these thresholds to 101 to keep growth off; lowering them to 50 lets one
		// happy cat qualify.
		Entities.overallHappinessNeededForNewCat = 50f;
		Entities.overallHappinessNeededForNewSegment = 50f;
		Entities.timeUntilRandomCatCheck = 3f;

		// 25 frames of 0.1 s make 2.5 s, short of the 3 s check, so there is still only one cat.
		TestWorld.Step(25, 0.1f);
		Assert.Single(Entities.m_entities);

		// By 3.5 s the check has run: a new cat has come and a segment token has been granted.
		TestWorld.Step(10, 0.1f);
		Assert.Equal(2, Entities.totalCats);
		Assert.Equal(1, SegmentUnlockManager.Get().GetSegmentsToUnlock());
		Assert.Equal(new[] { NormalNotificationEnum.CAT_ENTER_CITY, NormalNotificationEnum.NEW_SEGMENT }, CatCity.Notices);
		// The time counted toward a new cat starts over after the cat arrives.
		Assert.True(SaveFile.Instance.timeInHappinessNeededForNewCat < 1f);
	}

	[Fact]
	public void TheLiteVersionStopsHappyGrowthAtSixCatsButStillGivesSegments()
	{
		GameManager.Version.isLiteVersion = true;
		for (int i = 0; i < 6; i++)
		{
			CatCity.Load(0f, 1f);
		}
		Entities.overallHappinessNeededForNewCat = 50f;
		Entities.overallHappinessNeededForNewSegment = 50f;
		Entities.timeUntilRandomCatCheck = 1f;

		// 1.5 s passes the 1 s check, yet the sixth cat is the limit, while a segment is still
		// granted.
		TestWorld.Step(15, 0.1f);
		Assert.Equal(6, Entities.totalCats);
		Assert.Equal(1, SegmentUnlockManager.Get().GetSegmentsToUnlock());
	}

	[Fact]
	public void SpawnsComeFromTheirPrefabOnASafeTileAndOnlyColonyCatsCount()
	{
		ENTITY_SPAWN_TYPE[] kinds = { ENTITY_SPAWN_TYPE.RANDOM, ENTITY_SPAWN_TYPE.RANDOM, ENTITY_SPAWN_TYPE.ENEMYCAT, ENTITY_SPAWN_TYPE.ENEMYMISC };
		foreach (ENTITY_SPAWN_TYPE kind in kinds)
		{
			// Each spawn reports success and must land on a safe, unlocked tile, matched on its
			// x,z position.
			Assert.True(Entities.SpawnEntity(kind));
			Vector3 at = Entities.m_entities.Last().transform.position;
			Assert.Contains(SaveFile.Instance.roadCoordinates, r => r.safeSpawn && r.unlocked && r.roadCoords == new Vector2(at.x, at.z));
		}
		// Tags are read after one frame.
		EngineHost.Step();
		GameObject[] e = Entities.m_entities.ToArray();

		// The colony cats are "Selectable", while the enemy cat and the rat are "Enemy".
		Assert.Equal(new[] { "Selectable", "Selectable", "Enemy", "Enemy" }, e.Select(g => g.tag));
		Assert.StartsWith("CatWrapper_Resource", e[2].name);
		Assert.True(e[2].Of<EntityStats>().isEnemyCat);
		Assert.StartsWith("MouseWrapper_Resource", e[3].name);
		Assert.True(e[3].Of<EntityStats>().isEnemy);
		// Rats carry no name.
		Assert.Null(e[3].Of<EntityStats>().GetName());
		Assert.Contains(e[0].GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial, Entities.catMaterialPool);
		// Only the two colony cats are counted, not the enemies.
		Assert.Equal(2, Entities.totalCats);
	}

	[Fact]
	public void ASpawnCanLandOnTheLastTileOfItsList()
	{
		List<RoadCoords> two = new List<RoadCoords> { CatCity.Tile(4, 1), CatCity.Tile(4, 0) };
		// Eight spawns over two tiles; if the choice never reached the list's end, every spawn
		// would land on (4,1).
		for (int i = 0; i < 8; i++) Entities.SpawnEntity(ENTITY_SPAWN_TYPE.ENEMYMISC, two);
		Assert.Contains(Entities.m_entities, e => e.transform.position.z == 0f);
	}

	[Fact]
	public void APersonalityIsTheHighestBaseStatWithTiesGoingAggressiveLoverGreedyLazy()
	{
		for (int i = 0; i < 12; i++)
		{
			EntityStatItem s = CatCity.Spawn().Of<EntityStats>().GetEntityStats();
			float[] stats = { s.aggressiveStat, s.loverStat, s.greedyStat, s.lazyStat };
			PERSONALITY[] order = { PERSONALITY.AGGRESSIVE, PERSONALITY.DEFENSIVE, PERSONALITY.GREEDY, PERSONALITY.LAZY };
			// IndexOf returns the first maximum, so a tie goes to the earlier stat in this order;
			// the lover stat maps to DEFENSIVE.
			Assert.Equal(order[System.Array.IndexOf(stats, stats.Max())], s.personality);
			Assert.All(stats, v => Assert.InRange(v, 1f, 99f));
		}
	}

	[Fact]
	public void NamesComeFromTheNameBankAndNoTwoCatsShareOne()
	{
		// 20 first names and 12 second names give 240 pairs, enough for 15 distinct names.
		Assert.Equal(20, CatNames.catFirstName.Count);
		Assert.Equal(12, CatNames.catSecondName.Count);
		Assert.Contains("Purrington", CatNames.cityNames);

		string[] names = Enumerable.Range(0, 15).Select(i => CatCity.Spawn().Of<EntityStats>().GetName()).ToArray();
		Assert.Equal(names.Length, names.Distinct().Count());
		// Names split on the space into a first-name part and a second-name part.
		Assert.All(names, n => Assert.Contains(n.Split(' ')[0], CatNames.catFirstName));
		Assert.All(names, n => Assert.Contains(n.Split(' ')[1], CatNames.catSecondName));
	}

	[Fact]
	public void WillingParentsHaveAKittenOfTheirAveragesAndLifeEventsThenRestBeforeTryingAgain()
	{
		GameObject a = CatCity.Load(0f, 1f, 80f, 50f, aggressive: 20f, lover: 100f, greedy: 40f, lazy: 10f);
		GameObject b = CatCity.Load(0f, 2f, 80f, 50f, aggressive: 40f, lover: 100f, greedy: 20f, lazy: 30f);
		// The added event changes the kitten's stats through the parents' events.
		a.Of<EntityStats>().AddLifeEvent(CAT_LIFE_EVENTS.LOW_FOOD);

		Assert.True(Entities.SpawnEntity(ENTITY_SPAWN_TYPE.PARENT, null, a, b));
		GameObject kitten = Entities.m_entities.Last();
		EntityStatItem k = kitten.Of<EntityStats>().GetEntityStats();
		Assert.True(kitten.Of<EntityStats>().isKitten);
		Assert.Equal("Cat", kitten.tag);
		// Kittens spawn at half scale.
		Assert.Equal(0.5f, kitten.transform.localScale.x);
		// The kitten's name ends with " Loaded", the second word Load gave both parents.
		Assert.EndsWith(" Loaded", k.name);
		// Each of the parents' five or fewer events adds its modifier of the prefab's table.
		Assert.Equal(new[] { 30f, 100f, 34f, 20f }, new[] { k.aggressiveStat, k.loverStat, k.greedyStat, k.lazyStat });
		// Lover at 100 is the highest stat, which gives DEFENSIVE.
		Assert.Equal(PERSONALITY.DEFENSIVE, k.personality);
		Assert.Equal(3, Entities.totalCats);
		// Mating drops the parent's fullness from 80 to between 63 and 64.
		Assert.InRange(a.Of<EntityStats>().GetEntityStats().fullness, 63f, 64f);
		Assert.False(a.Of<EntityStats>().CanMate());

		// Parent a can no longer mate, so the second attempt fails, adds no entity and posts
		// MATING_FAILED.
		Assert.False(Entities.SpawnEntity(ENTITY_SPAWN_TYPE.PARENT, null, a, b));
		Assert.Equal(3, Entities.m_entities.Count);
		Assert.Equal(new[] { NormalNotificationEnum.MATING_SUCCESSFUL, NormalNotificationEnum.MATING_FAILED }, CatCity.Notices);
	}

	[Fact]
	public void AKittenGrowsIntoASelectableAdultWhenItsTimerRunsOut()
	{
		GameObject kitten = CatCity.Load(0f, 1f, 50f, 50f, kitten: true, growth: 1f);
		EntityStats stats = kitten.Of<EntityStats>();
		// A kitten's model sits lower than an adult's: -0.45 against -0.18.
		Assert.Equal(new Vector3(0f, -0.45f, 0f), stats.model.transform.localPosition);

		// At 0.5 s the growth timer of 1 has not run out, and the kitten's fullness has not
		// dropped.
		TestWorld.Step(5, 0.1f);
		Assert.True(stats.isKitten);
		Assert.Equal(50f, stats.GetEntityStats().fullness);

		// By 1.5 s the kitten is grown: selectable, at full scale, with the model raised.
		TestWorld.Step(10, 0.1f);
		Assert.False(stats.isKitten);
		Assert.Equal("Selectable", kitten.tag);
		Assert.Equal(Vector3.one, kitten.transform.localScale);
		Assert.Equal(new Vector3(0f, -0.18f, 0f), stats.model.transform.localPosition);
	}

	[Fact]
	public void NeedsDrainEachTickFasterForGreedyAndLazyCatsAndALowOneAsksForFoodOrSleep()
	{
		GameObject hungry = CatCity.Load(0f, 1f, 35.5f, 90f, greedy: 100f);
		GameObject sleepy = CatCity.Load(4f, 1f, 90f, 30.3f, lazy: 100f);
		// Ten frames of 0.1 s, 1 s in all.
		TestWorld.Step(10, 0.1f);

		EntityStatItem h = hungry.Of<EntityStats>().GetEntityStats();
		// The greedy cat loses 1.5 fullness, dropping from 35.5 to 34, under the 35 threshold, so
		// it turns hungry; its alertness drops by the plain 0.8.
		Assert.Equal(35.5f - 2 * 0.75f, h.fullness, 3);
		Assert.Equal(90f - 2 * 0.4f, h.alertness, 3);
		Assert.Equal(ENTITY_STATE.HUNGRY, hungry.State());
		Assert.Equal(new[] { CAT_LIFE_EVENTS.LOW_FOOD }, h.lifeEvents);

		EntityStatItem s = sleepy.Of<EntityStats>().GetEntityStats();
		// The lazy cat loses 1.3 alertness, dropping from 30.3 to 29, under the 30 threshold, so
		// it turns sleepy.
		Assert.Equal(30.3f - 2 * 0.65f, s.alertness, 3);
		Assert.Equal(ENTITY_STATE.SLEEPY, sleepy.State());
		Assert.Equal(new[] { CAT_LIFE_EVENTS.LOW_SLEEP }, s.lifeEvents);
	}

	[Fact]
	public void HappinessWeighsNeedsAndTheStatOfAMatchingActionAndTheCityAverageSkipsKittensAndCostsThreePerRat()
	{
		GameObject eater = CatCity.Load(0f, 1f, 80f, 60f, greedy: 40f, personality: PERSONALITY.GREEDY);
		GameObject idler = CatCity.Load(4f, 1f, 40f, 40f, greedy: 40f);
		CatCity.Load(4f, 2f, rat: true);
		CatCity.Load(4f, 3f, 10f, 10f, kitten: true, growth: 100f);
		eater.Of<EntityBehaviour>().CatUserAction(ENTITY_STATE.EATING);
		TestWorld.Step(10, 0.1f);

		EntityStatItem e = eater.Of<EntityStats>().GetEntityStats();
		EntityStatItem i = idler.Of<EntityStats>().GetEntityStats();
		// The eating greedy cat gets three quarters of its mean need plus a quarter of its greedy
		// stat of 40; the idle cat gets the needs part only.
		Assert.Equal((e.fullness + e.alertness) / 2f * 0.75f + 40f * 0.25f, e.happiness, 3);
		Assert.Equal((i.fullness + i.alertness) / 2f * 0.75f, i.happiness, 3);
		// The city average leaves out the kitten and takes 3 off for the one rat.
		Assert.Equal((e.happiness + i.happiness) / 2f - 3f, Entities.GetAverageHappiness(), 3);
	}

	[Fact]
	public void ABuildingsPassivesRaiseTheTotalsOfACatInsideCappedAtAHundredUntilItLeaves()
	{
		GameObject cat = CatCity.Load(0f, 1f, greedy: 80f, lazy: 5f);
		BuildingController shop = new GameObject("Shop").AddComponent<BuildingController>();
		shop.buildingPassives.Add(new BuildingStatItems { passiveType = BuildingPassive.GREEDY, passiveModifier = 30f });
		shop.buildingPassives.Add(new BuildingStatItems { passiveType = BuildingPassive.LAZY, passiveModifier = -10f });

		// SendMessage calls the building's trigger handlers directly, passing the cat's collider.
		shop.SendMessage("OnTriggerEnter", cat.Of<Collider>());
		EntityStatItem s = cat.Of<EntityStats>().GetEntityStats();
		// Greedy 80 + 30 is capped at 100; lazy 5 − 10 gives −5.
		Assert.Equal(new[] { 100f, -5f }, new[] { s.totalGreedyStat, s.totalLazyStat });

		shop.SendMessage("OnTriggerExit", cat.Of<Collider>());
		s = cat.Of<EntityStats>().GetEntityStats();
		// Leaving restores the base stats.
		Assert.Equal(new[] { 80f, 5f }, new[] { s.totalGreedyStat, s.totalLazyStat });
	}

	[Fact]
	public void RatsArriveOnTheirTimerUpToTwoPerSegment()
	{
		Entities.timeUntilRandomEnemy = 1f;
		Entities.randomEnemyIncrement = 1f;
		// 3.5 s with a 1 s timer and a 1 s step; only two rats are expected.
		TestWorld.Step(35, 0.1f);

		Assert.Equal(2, Entities.m_entities.Count(g => g.Of<EntityStats>().isEnemy));
		Assert.Equal(new[] { NormalNotificationEnum.RAT_ENTER, NormalNotificationEnum.RAT_ENTER }, CatCity.Notices);
		Assert.Equal(4f, Entities.timeUntilRandomEnemy);
	}

	[Fact]
	public void ACatWhoseNeedRunsOutLeavesByTheExitAndTheLastOneEndsTheGame()
	{
		// Fullness 0.4 is enough for the cat to leave as soon as it is loaded.
		GameObject cat = CatCity.Load(0f, 2f, 0.4f, 100f);
		Assert.Equal(ENTITY_STATE.DEAD, cat.State());
		Assert.Contains(NormalNotificationEnum.CAT_LEFT, CatCity.Notices);
		// The game-over dialog waits until the last cat has gone.
		Assert.False(CatCity.Dialog.gameObject.activeSelf);

		Assert.True(CatCity.Until(() => Entities.m_entities.Count == 0, 100));
		Assert.Equal(0, Entities.totalCats);
		Assert.False(cat.activeSelf);
		Assert.True(CatCity.Dialog.gameObject.activeSelf);
		Assert.Equal(L10n.Get(L10n.LocaleSection.GlobalMessages, "GameOverTitle"), CatCity.Dialog.titleText.text);

		// The pool hands the cat that left to the next spawn, which starts as a new cat: selectable and
		// on its way; a kitten that left comes back at full size.
		Assert.Same(cat, CatCity.Spawn());
		Assert.Equal("Selectable", cat.tag);
		Assert.Empty(cat.Of<EntityStats>().GetEntityStats().lifeEvents);
		Vector3 from = cat.transform.position;
		Assert.True(CatCity.Until(() => cat.transform.position != from, 20));
		Assert.Equal(ENTITY_STATE.WANDER, cat.State());
		GameObject kitten = CatCity.Load(1f, 4f, kitten: true, growth: 100f);
		kitten.Of<EntityBehaviour>().EntityDead();
		Assert.True(CatCity.Until(() => !kitten.activeSelf, 100));
		// The kitten's object is reused for an enemy cat, at full scale.
		Assert.Same(kitten, CatCity.Spawn(ENTITY_SPAWN_TYPE.ENEMYCAT));
		Assert.Equal("Enemy", kitten.tag);
		Assert.Equal(Vector3.one, kitten.transform.localScale);
	}
}

/// <summary>
/// The parts of the Main and Hud scenes the cats talk to, wired as those scenes hold them, over a road
/// of tiles in the save (no map): a U of 13 tiles, exit at its left foot, food at its right foot,
/// sleep and mating on the top row.
/// </summary>
static class CatCity
{
	/// <summary>
	/// Assigned anew by every Build; the tests reach the scene through these fields.
	/// </summary>
	public static EntityController Entities;
	public static CameraController Rig;
	public static UIHud Hud;
	public static UICatWindow Window;
	public static UINotifications Notes;
	public static UIGloabalMessaging Dialog;

	public static RoadCoords Tile(int x, int z)
	{
		// Throws for a cell that is not one of the 13 road cells.
		return SaveFile.Instance.roadCoordinates.First(r => r.roadCoords == new Vector2(x, z));
	}

	static void Road()
	{
		// Adds the left column (0,0)–(0,4), then the top row (1,4)–(4,4), then the right column
		// (4,3)–(4,0): 13 cells in walking order from the exit to the food, with (4,0) last.
		List<Vector2> cells = new List<Vector2>();
		for (int z = 0; z <= 4; z++) cells.Add(new Vector2(0, z));
		for (int x = 1; x <= 4; x++) cells.Add(new Vector2(x, 4));
		for (int z = 3; z >= 0; z--) cells.Add(new Vector2(4, z));
		foreach (Vector2 c in cells)
		{
			// Every tile starts unlocked, safe to spawn on and open to two cats.
			SaveFile.Instance.roadCoordinates.Add(new RoadCoords { roadCoords = c, unlocked = true, safeSpawn = true, catsAllowed = 2 });
		}
		Tile(0, 0).exitPoint = true;
		// The exit is not a spawn tile, so nothing spawns on it.
		Tile(0, 0).safeSpawn = false;
		Tile(4, 0).hasFood = true;
		Tile(1, 4).hasSleep = true;
		Tile(3, 4).hasMating = true;
	}

	/// <summary>The notification window as the Hud scene holds it: its row prefab, the shipped
	/// notification list, the cap and the badge.</summary>
	internal static void WireNotifications(UINotifications notes, int maxNotifications)
	{
		GameObject row = new GameObject("NotificationItem");
		row.AddComponent<RectTransform>();
		row.AddComponent<UINotificationItem>().notificationText = row.AddComponent<Text>();
		EngineHost.MakePrefab(row);
		// Hud instantiates notification rows from this prefab.
		notes.notificationPrefab = row;
		notes.notificationHolder = (NormalNotificationHolder)Resources.Load("NormalNotificationHolder");
		// Holds at most this many notifications.
		notes.maxNotifications = maxNotifications;
		notes.notificationButtonText = Wire.Child<Text>(Wire.Child(notes.gameObject, "Badge"), "Number");
		Fill(notes);
	}

	/// <summary>Gives every unset public object field of c a child: a GameObject (with a Text, as labels
	/// are read through GetComponent) or a component of the field's type.</summary>
	public static void Fill(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// A field that already holds a Unity object, such as the row prefab, is left as it is.
			if (f.GetValue(c) as Object != null) continue;
			GameObject child = new GameObject(f.Name);
			child.transform.SetParent(c.transform, false);
			if (f.FieldType == typeof(GameObject))
			{
				child.AddComponent<RectTransform>();
				// Labels are read through GetComponent, so GameObject fields get a Text.
				child.AddComponent<Text>();
				f.SetValue(c, child);
			}
			else if (typeof(Component).IsAssignableFrom(f.FieldType))
			{
				// Component fields get a new component of the field's exact type on the child.
				f.SetValue(c, child.AddComponent(f.FieldType));
			}
		}
	}

	static GameObject Inactive(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		// Created inactive so that startup code added later waits until SetActive(true), after the
		// wiring is done.
		go.SetActive(false);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>Builds the city and runs one frame so every part has started.</summary>
	public static void Build()
	{
		// Tests compare UI text against L10n.Get, so the locale must be loaded first.
		L10n.Init("en");
		new GameObject("Client").AddComponent<GameVersionUtility>();
		Road();

		GameObject rig = Inactive("CameraWrapper");
		rig.tag = "CameraWrapper";
		Rig = rig.AddComponent<CameraController>();
		Rig.enabled = false; // the camera's own moves are tested in HudCameraTests
		GameObject cam = new GameObject("Main Camera");
		cam.transform.SetParent(rig.transform, false);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(2f, 20f, 2f);
		// Twenty units up, looking straight down at the road; Click depends on this view.
		cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		rig.SetActive(true);

		GameObject main = Inactive("Main");
		main.AddComponent<MapGenerator>().segmentSize = 15;
		// An empty list of unique pooled objects.
		main.AddComponent<GameObjectManager>().m_uniqueObjectsInPool = new GameObjectManager.PooledObject[0];
		main.AddComponent<CatNames>();
		main.AddComponent<SegmentUnlockManager>();
		main.AddComponent<RadialSelector>();
		Entities = main.AddComponent<EntityController>();
		// Seven plain materials; the spawn test checks that a cat's material comes from this pool.
		Entities.catMaterialPool = Enumerable.Range(0, 7).Select(i => new Material { name = "Cat" + i }).ToArray();
		Entities.timeUntilRandomCatCheck = 60f;
		// Thresholds of 101, a cat check every 60 s and a rat timer of 1e6 s keep happy growth and
		// rats from firing unless a test lowers them.
		Entities.overallHappinessNeededForNewCat = 101f;
		Entities.overallHappinessNeededForNewSegment = 101f;
		Entities.timeUntilRandomEnemy = 1e6f;
		Entities.randomEnemyIncrement = 60f;
		main.SetActive(true);

		GameObject messaging = Inactive("Messaging");
		Dialog = Inactive("InGameMessage", messaging.transform).AddComponent<UIGloabalMessaging>();
		Fill(Dialog);
		// The global message manager shows its messages through this dialog.
		messaging.AddComponent<GlobalMessageManager>().m_inGameGlobalMessagingUI = Dialog;
		messaging.SetActive(true);

		GameObject notes = Inactive("UINotifications");
		Notes = notes.AddComponent<UINotifications>();
		WireNotifications(Notes, 50);
		notes.SetActive(true);

		GameObject catWindow = Inactive("UICatWindow");
		Window = catWindow.AddComponent<UICatWindow>();
		Fill(Window);
		// The window parts start hidden, so the window begins closed.
		Window.catWindow.SetActive(false);
		Window.statMenu.gameObject.SetActive(false);
		Fill(Window.statMenu);
		// The stat menu refreshes every 0.5 s.
		Window.statMenu.updateTickTime = 0.5f;
		catWindow.SetActive(true);

		GameObject hud = Inactive("UIHud");
		Hud = hud.AddComponent<UIHud>();
		new GameObject("Canvas").AddComponent<Canvas>().transform.SetParent(hud.transform, false);
		Hud.notificationComponent = Notes;
		GameObject radial = new GameObject("RadialMenu");
		radial.AddComponent<RectTransform>();
		radial.AddComponent<UIRadialMenu>();
		EngineHost.MakePrefab(radial);
		// Hud receives the radial menu as a prefab, which it instantiates when a cat is clicked.
		Hud.radialMenu = radial;
		Fill(Hud);
		Hud.autoSaveIcon.SetActive(false);
		// Registers the cat window under CATS, so OpenManagedWindow toggles it.
		Hud.windowsToManage.Add(new windowItem { type = windowEnum.CATS, window = Window.catWindow, component = Window });
		hud.SetActive(true);

		// Clicks need the GAME context; tests push LOGGING to block them.
		InputManager.AddInputContext(InputContext.GAME);
		EngineHost.Step();
	}

	public static GameObject Spawn(ENTITY_SPAWN_TYPE type = ENTITY_SPAWN_TYPE.RANDOM)
	{
		Entities.SpawnEntity(type);
		// One frame lets the new entity's components start before it is returned.
		EngineHost.Step();
		return Entities.m_entities.Last();
	}

	/// <summary>A cat as a save restores it, at a cell, with these needs and stats (base and total alike).</summary>
	public static GameObject Load(float x, float z, float fullness = 100f, float alertness = 100f, float aggressive = 50f, float lover = 50f,
		float greedy = 0f, float lazy = 0f, bool enemyCat = false, bool rat = false, bool kitten = false, float growth = 0f,
		PERSONALITY personality = PERSONALITY.AGGRESSIVE)
	{
		EntityStatItem item = new EntityStatItem
		{
			name = rat ? null : "Cat" + Entities.m_entities.Count + " Loaded",
			aggressiveStat = aggressive, loverStat = lover, greedyStat = greedy, lazyStat = lazy,
			totalAggressiveStat = aggressive, totalLoverStat = lover, totalGreedyStat = greedy, totalLazyStat = lazy,
			personality = personality, fullness = fullness, alertness = alertness, lifeEvents = new List<CAT_LIFE_EVENTS>(), kittenGrowthTimer = growth,
			totalMinFullnessActionPercent = 35f, totalMaxFullnessDonePercent = 90f, totalMinAlertnessActionPercent = 30f, totalMaxAlertnessDonePercent = 90f,
		};
		Entities.SpawnEntityFromSave(new Vector3(x, 0.3f, z), item, 0f, enemyCat, rat, kitten);
		EngineHost.Step();
		return Entities.m_entities.Last();
	}

	public static T Of<T>(this GameObject go) where T : Component
	{
		return go.GetComponent<T>();
	}

	public static ENTITY_STATE State(this GameObject go)
	{
		// The behaviour's current action, which the tests compare against ENTITY_STATE values.
		return go.GetComponent<EntityBehaviour>().currentEntityAction;
	}

	/// <summary>Steps frames of 0.1 s until the condition holds (false if it never does within the limit).</summary>
	public static bool Until(System.Func<bool> done, int frames = 600)
	{
		// The condition is checked before each frame, so one that already holds steps none; the
		// default 600 frames amount to 60 s.
		for (int i = 0; i < frames && !done(); i++)
		{
			EngineHost.Step(0.1f);
		}
		// Checks once more, so the result reflects the state after the last frame.
		return done();
	}

	public static List<NormalNotificationEnum> Notices
	{
		get { return Notes.GetCurrentNotifications(); }
	}
}
