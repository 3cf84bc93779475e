/*
 * Builds the Main scene's map objects by hand in a test world, generates the seeded 3 x 3 start
 * block and checks what gets placed. It also checks the road tiles recorded in SaveFile, the
 * pooling and rebuilding of segments that leave view, and buying segments through their unlock
 * widgets. xUnit creates a new MapTests for every test, so the constructor's reset runs before
 * each test. BuildMain must come before LoadMap, and BuildUnlockScene adds the dialog,
 * notifications, entities and camera rig that a purchase reaches. Placed, Layout and Kind read the
 * hierarchy under each segment object, so tests compare what was built rather than internal state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The map (MapGenerator, MapSegment, SegmentRoadArrays, SegmentViewManager, GameObjectManager),
/// and unlocking segments (SegmentUnlockManager, UISegmentUnlockItem, MapGenerator.SegmentUnlocked).
/// </summary>
public class MapTests
{
	/// <summary>
	/// Seed written to the save by BuildMain; the first test regenerates road arrays from this
	/// value, so it must match the seed the map was built with.
	/// </summary>
	const int SEED = 12345;

	/// <summary>
	/// Handles to components built by BuildMain and BuildUnlockScene; the fields only
	/// BuildUnlockScene fills stay null in tests that call BuildMain alone.
	/// </summary>
	MapGenerator m_map;
	SegmentViewManager m_view;
	UIGloabalMessaging m_dialog;
	EntityController m_entities;
	GameVersionUtility m_version;
	GameObject m_rig;

	public MapTests()
	{
		TestWorld.Reset();
		// English is loaded so dialog titles and the L10n.Get calls the unlock tests compare them
		// with come from the same table.
		L10n.Init("en");
	}

	/// <summary>A blank building: a renderer whose bounds give its height, and its footprint in cells.</summary>
	static GameObject Prefab(string name, int x = 1, int z = 1, float height = 1f, int capacity = -1)
	{
		GameObject go = new GameObject(name);
		// Bounds are centred at half the height so the mesh spans 0 to height; the footprint is
		// shrunk by half a cell, e.g. x = 2 gives a width of 1.5, keeping it inside its cells.
		go.AddComponent<MeshRenderer>().localBounds = new Bounds(new Vector3(0f, height / 2f, 0f), new Vector3(x - 0.5f, height, z - 0.5f));
		BuildingSizeComponent size = go.AddComponent<BuildingSizeComponent>();
		size.x = x;
		size.z = z;
		// Both turns are allowed, so the generator may rotate any prefab, which Layout records
		// through eulerAngles.
		size.canRotateQuarter = true;
		size.canRotateHalf = true;
		// Only shop prefabs get a BuildingController; the default capacity of -1 leaves it out.
		if (capacity >= 0)
		{
			go.AddComponent<BuildingController>().catCapacity = capacity;
		}
		EngineHost.MakePrefab(go);
		return go;
	}

	static GameObject[] Prefabs(string name, int count, int x = 1, int z = 1, float height = 1f, int capacity = -1)
	{
		// Names carry an index, e.g. Filler0 to Filler3; Kind trims these trailing digits to group
		// copies by kind.
		return Enumerable.Range(0, count).Select(i => Prefab(name + i, x, z, height, capacity)).ToArray();
	}

	/// <summary>The client and the Main root with the pool, the unlock manager, the segment view and the map
	/// with its prefabs, as the Main scene holds them; one frame runs their Start.</summary>
	void BuildMain(int seed = SEED, params GameObjectManager.PooledObject[] pooled)
	{
		// GameVersionUtility on the client is what the refusal theory switches to the lite
		// version.
		m_version = new GameObject("Client").AddComponent<GameVersionUtility>();
		// The seed goes into the save before Main starts, so generation sees it.
		SaveFile.Instance.seed = seed;
		// Main stays inactive while components and fields are wired, so its components wake with
		// the fields already filled in.
		GameObject main = Wire.Inactive("Main");
		main.AddComponent<GameObjectManager>().m_uniqueObjectsInPool = pooled;
		main.AddComponent<SegmentUnlockManager>();
		m_view = main.AddComponent<SegmentViewManager>();
		m_map = main.AddComponent<MapGenerator>();
		// Size 15 matches the grid the road tile checks use: world cell = segment index x 15 +
		// local cell 0..14.
		m_map.segmentSize = 15;
		m_map.parkChance = 30;
		m_map.lockMaterial = new Material { name = "Lock" };
		m_map.roads = Prefabs("Road", 4);
		m_map.fillerBuildings = Prefabs("Filler", 4);
		// Footprints differ by kind (point of interest 2 x 1, medium 1 x 2, large and warehouse 2
		// x 2, park 3 x 3), so the generator has to fit buildings spanning several cells.
		m_map.poiBuildings = Prefabs("Poi", 1, 2, 1);
		m_map.mediumBuildings = Prefabs("Medium", 2, 1, 2, 3f);
		m_map.largeBuildings = Prefabs("Large", 2, 2, 2, 6f);
		// Shop capacities 2, 3 and 2 reappear as catsAllowed on the road tiles beside these shops.
		m_map.laundrettes = Prefabs("Laundrette", 1, capacity: 2);
		m_map.pizzerias = Prefabs("Pizzeria", 1, capacity: 3);
		m_map.foodStores = Prefabs("FoodStore", 1, capacity: 2);
		m_map.parks = Prefabs("Park", 1, 3, 3, 0.2f);
		m_map.warehouses = Prefabs("Warehouse", 1, 2, 2);
		m_map.rooftopItems = Prefabs("Rooftop", 2, height: 0.5f);
		m_map.barricades = Prefabs("Barricade", 1);
		m_map.clouds = Prefabs("Cloud", 1);
		m_map.UISegmentUnlockPrefab = UnlockWidget();
		main.SetActive(true);
		TestWorld.Step();
	}

	/// <summary>The segment unlock widget prefab the map places on locked segments.</summary>
	internal static GameObject UnlockWidget()
	{
		GameObject widget = new GameObject("UISegmentUnlockItem");
		UISegmentUnlockItem item = widget.AddComponent<UISegmentUnlockItem>();
		// Locked starts active and Unlocked inactive, so a segment counts as offered once its
		// unlocked image is switched on.
		item.lockedImage = Wire.Child(widget, "Locked");
		item.unlockedImage = Wire.Child(widget, "Unlocked", false);
		EngineHost.MakePrefab(widget);
		return widget;
	}

	/// <summary>BuildMain plus what an unlock reaches: the in-game dialog, the cats with their notification
	/// window, the camera rig; then the start map, one unlock token and 20 points, as SaveFile.Load gives them.</summary>
	void BuildUnlockScene()
	{
		BuildMain();
		// In-game dialog wired with title, message and both buttons; purchase questions and
		// refusals appear in it.
		GameObject dialog = Wire.Inactive("InGameGlobalMessage");
		m_dialog = dialog.AddComponent<UIGloabalMessaging>();
		m_dialog.titleText = Wire.Child<Text>(dialog, "Title");
		m_dialog.messageText = Wire.Child<Text>(dialog, "Message");
		m_dialog.positiveButton = Wire.Child(dialog, "Yes");
		m_dialog.positiveButtonText = Wire.Child<Text>(m_dialog.positiveButton, "Text");
		m_dialog.negativeButton = Wire.Child(dialog, "No");
		m_dialog.negativeButtonText = Wire.Child<Text>(m_dialog.negativeButton, "Text");
		new GameObject("GlobalMessageManager").AddComponent<GlobalMessageManager>().m_inGameGlobalMessagingUI = m_dialog;

		// The notification UI is wired field by field because an unlock reaches it; the window and
		// description start inactive.
		GameObject notes = Wire.Inactive("UINotifications");
		UINotifications n = notes.AddComponent<UINotifications>();
		n.notificationWindow = Wire.Child(notes, "Window", false);
		n.windowNotificationItems = Wire.Child(n.notificationWindow, "Items");
		n.notificationItemHolder = Wire.Child<RectTransform>(n.windowNotificationItems, "Holder").gameObject;
		n.windowNotificationDesc = Wire.Child(n.notificationWindow, "Description", false);
		n.notificationDescriptionText = Wire.Child<Text>(n.windowNotificationDesc, "DescTitle");
		n.notificationDescrioptionDesc = Wire.Child<Text>(n.windowNotificationDesc, "DescText");
		n.notificationButtonText = Wire.Child<Text>(Wire.Child(notes, "Badge"), "Number");
		n.notificationTitle = Wire.Child(notes, "Title");
		n.notificationBackButton = Wire.Child(notes, "Back");
		n.notificationDescHeaderTitle = Wire.Child(n.windowNotificationDesc, "Header");
		n.notificationDescTitle = Wire.Child(n.windowNotificationDesc, "Subtitle");
		GameObject row = new GameObject("NotificationItem");
		row.AddComponent<RectTransform>();
		row.AddComponent<UINotificationItem>().notificationText = Wire.Child<Text>(row, "Text");
		EngineHost.MakePrefab(row);
		n.notificationPrefab = row;
		n.maxNotifications = 10;
		n.notificationHolder = (NormalNotificationHolder)Resources.Load("NormalNotificationHolder");
		notes.SetActive(true);
		// Spawned cats are looked up in m_entities; the buy test expects exactly one enemy cat
		// there.
		m_entities = GameManager.s_MainSceneRoot.AddComponent<EntityController>();
		m_entities.catMaterialPool = new[] { new Material(), new Material(), new Material() };
		GameManager.s_MainSceneRoot.AddComponent<CatNames>();

		m_rig = Wire.Inactive("CameraWrapper");
		GameObject camera = Wire.Child(m_rig, "Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		CameraController rig = m_rig.AddComponent<CameraController>();
		rig.numberOfPoints = 4f;
		rig.cameraOffset = Wire.Child(m_rig, "Offset").transform;
		// Half of a 15-cell segment, so the rig starts over the origin's centre; the buy test
		// later reads its x to check the widened bounds.
		m_rig.transform.position = new Vector3(7.5f, 0f, 7.5f);
		m_rig.SetActive(true);

		// The start map is built, then one token and 20 points are set, and LoadScore reads the
		// score into ScoreManager.
		m_map.LoadMap(true);
		SegmentUnlockManager.Get().SetSegmentsToUnlock(1);
		SaveFile.Instance.score = 20;
		ScoreManager.LoadScore();
		// One frame so the widgets show their offered state before a test clicks them.
		TestWorld.Step();
	}

	static Transform Child(Transform parent, string name)
	{
		// Single throws when no child or more than one child has the name, so each lookup also
		// checks that the name is unique.
		return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Single(c => c.name == name);
	}

	Transform Segment(int x, int z)
	{
		return Child(m_map.transform, m_map.SegmentName(x, z));
	}

	static Transform Pool
	{
		// The pool holder is found by name under the Main root; Single fails if it was never
		// created.
		get { return Child(GameManager.s_MainSceneRoot.transform, "_ObjectPool"); }
	}

	static string Kind(GameObject go)
	{
		// Cuts the (Clone) suffix and trailing digits 0 to 3, e.g. "Road2(Clone)" becomes "Road";
		// the four-per-kind prefab sets keep indexes within that range.
		return go.name.Split('(')[0].TrimEnd('0', '1', '2', '3');
	}

	/// <summary>The objects a segment placed (its unlock widget left out).</summary>
	List<GameObject> Placed(int x, int z)
	{
		Transform root = Segment(x, z);
		// Objects are collected from the segment's direct children, so anything pooled or
		// destroyed no longer counts.
		return Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).gameObject)
			.Where(g => g.GetComponent<UISegmentUnlockItem>() == null).ToList();
	}

	/// <summary>What stands where in a segment: kind, position and turn of every placed object.</summary>
	string Layout(int x, int z)
	{
		// Sorting makes the string independent of child order, so two builds match whenever the
		// same kinds stand at the same positions and turns.
		return string.Join(";", Placed(x, z).Select(g => Kind(g) + g.transform.position + g.transform.eulerAngles).OrderBy(s => s));
	}

	static IEnumerable<(int x, int z)> StartBlock()
	{
		// Segment indexes -1..1 on both axes, nine segments around the origin.
		return from x in Enumerable.Range(-1, 3) from z in Enumerable.Range(-1, 3) select (x, z);
	}

	UISegmentUnlockItem Widget(int x, int z)
	{
		// Fails unless exactly one widget for that segment is registered with the unlock manager.
		return SegmentUnlockManager.Get().m_segmentUnlockUIItems.Single(w => w.segmentXCord == x && w.segmentZCord == z);
	}

	[Fact]
	public void LoadMapBuildsTheStartBlockWithItsRoadTiles()
	{
		BuildMain();
		m_map.LoadMap(true);

		Assert.All(StartBlock(), s => Assert.Single(Placed(s.x, s.z), g => Kind(g) == "Road"));
		string[] kinds = StartBlock().SelectMany(s => Placed(s.x, s.z)).Select(Kind).Distinct().ToArray();
		Assert.Subset(new HashSet<string>(kinds), new HashSet<string> { "Park", "Pizzeria", "Laundrette", "FoodStore", "Poi",
			"Filler", "Medium", "Large", "Warehouse", "Rooftop" });

		// Road tiles: once per road cell, in world cells, unlocked only in the origin, exits on the edges.
		List<RoadCoords> tiles = SaveFile.Instance.roadCoordinates;
		// Expected tile count: each segment's road array, regenerated from the same seed, counted
		// over its non-zero cells.
		int roadCells = StartBlock().Sum(s => SegmentRoadArrays.GrabRandomSegmentFromSet(s.x, s.z, SEED).Cast<int>().Count(c => c != 0));
		Assert.Equal(roadCells, tiles.Count);
		Assert.Equal(tiles.Count, tiles.Select(t => t.roadCoords).Distinct().Count());
		Assert.All(tiles, t => Assert.Equal(t.segmentIdentifier == Vector2.zero, t.unlocked));
		Assert.All(tiles, t =>
		{
			// Local cell = world cell minus segment index x 15, e.g. road (17, 3) in segment (1,
			// 0) is local (2, 3).
			Vector2 cell = t.roadCoords - t.segmentIdentifier * 15f;
			Assert.True(cell.x >= 0 && cell.x <= 14 && cell.y >= 0 && cell.y <= 14);
			// With the next assert, edge cells (0 or 14) must be exits and not spawns, and inner
			// cells spawns and not exits.
			Assert.Equal(cell.x == 0 || cell.x == 14 || cell.y == 0 || cell.y == 14, t.exitPoint && !t.safeSpawn);
			Assert.NotEqual(t.exitPoint, t.safeSpawn);
		});
		// Shops beside a road give it food (pizzeria 3 cats, food store 2) or sleep and mating (laundrette 2).
		Assert.Contains(tiles, t => t.hasFood && t.catsAllowed == 3);
		Assert.Contains(tiles, t => t.hasSleep && t.hasMating && t.catsAllowed == 2);

		// The origin is closed by a barricade on each exit; the locked segments have a cloud, a widget and the lock look.
		Assert.Equal(4, Placed(0, 0).Count(g => Kind(g) == "Barricade"));
		Assert.All(StartBlock().Where(s => s != (0, 0)), s =>
		{
			Assert.Single(Placed(s.x, s.z), g => Kind(g) == "Cloud");
			Assert.Same(Segment(s.x, s.z), Widget(s.x, s.z).transform.parent);
			// All eight neighbours, diagonals included, are tier 2.
			Assert.Equal(2, Widget(s.x, s.z).tier);
			Assert.All(Placed(s.x, s.z).Where(g => Kind(g) != "Cloud"), g => Assert.Same(m_map.lockMaterial, g.GetComponent<Renderer>().sharedMaterial));
		});
		Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Blank map part"));
	}

	[Fact]
	public void TheSameSeedGivesTheSameMapAndAnotherSeedAnother()
	{
		// Resets the world before each build, so the three maps are built from scratch and only
		// the seed differs.
		string[] Map(int seed)
		{
			TestWorld.Reset();
			BuildMain(seed);
			m_map.LoadMap(true);
			return StartBlock().Select(s => Layout(s.x, s.z)).ToArray();
		}

		string[] first = Map(SEED);
		Assert.Equal(first, Map(SEED));
		Assert.NotEqual(first, Map(SEED + 1));
	}

	[Fact]
	public void WarehousesStandOnlyWhereTheNoisePicksTheirSet()
	{
		// Seed 42 is also passed to SimplexNoise below, so the noise recomputed here matches what
		// the map used.
		BuildMain(42);
		m_map.LoadMap(true);
		HashSet<Vector2> roads = new HashSet<Vector2>(SaveFile.Instance.roadCoordinates.Select(t => t.roadCoords));
		Vector2[] steps = { Vector2.up, -Vector2.up, Vector2.right, -Vector2.right };
		// Each warehouse cell that no road borders (those are shops) is one where the noise picks the third set.
		Assert.All(StartBlock().SelectMany(s => Placed(s.x, s.z)).Where(g => Kind(g) == "Warehouse"), g =>
			Assert.All(from x in new[] { 0, 1 } from z in new[] { 0, 1 } select new Vector2(g.transform.position.x + x, g.transform.position.z + z), c =>
			{
				double h = SimplexNoise.noise(c.x / 20.0, 42, c.y / 20.0);
				// A cell passes if a road borders it, or h < 0, or h x 3 >= 2; e.g. h = 0.7 gives
				// 2.1 and passes, while h = 0.5 gives 1.5 and fails.
				Assert.True(steps.Any(s => roads.Contains(c + s)) || h < 0 || h * 3 >= 2, c + " is no warehouse cell");
			}));
	}

	[Fact]
	public void RoadTilesOfTheStartBlockFormOneNetwork()
	{
		BuildMain();
		m_map.LoadMap(true);

		HashSet<Vector2> tiles = new HashSet<Vector2>(SaveFile.Instance.roadCoordinates.Select(t => t.roadCoords));
		Vector2[] steps = { Vector2.up, -Vector2.up, Vector2.right, -Vector2.right };
		// Breadth-first search from any tile over the four neighbours; reached.Add returns false
		// on a repeat, so each tile is queued once.
		HashSet<Vector2> reached = new HashSet<Vector2> { tiles.First() };
		Queue<Vector2> open = new Queue<Vector2>(reached);
		while (open.Count > 0)
		{
			Vector2 tile = open.Dequeue();
			foreach (Vector2 next in steps.Select(s => tile + s).Where(t => tiles.Contains(t) && reached.Add(t)))
			{
				open.Enqueue(next);
			}
		}
		// Equal counts mean every tile was reached, so no road piece stands apart.
		Assert.Equal(tiles.Count, reached.Count);
	}

	[Fact]
	public void SegmentsOutOfViewAreHiddenIntoThePoolAndComeBackTheSame()
	{
		BuildMain();
		m_map.LoadMap(true);
		string[] before = StartBlock().Select(s => Layout(s.x, s.z)).ToArray();
		HashSet<GameObject> built = new HashSet<GameObject>(StartBlock().SelectMany(s => Placed(s.x, s.z)));
		int tiles = SaveFile.Instance.roadCoordinates.Count;

		// After 19 half-second steps (9.5 s) the block is still shown; two more steps (10.5 s)
		// pass the hiding time.
		TestWorld.Step(19, 0.5f);
		Assert.All(StartBlock(), s => Assert.True(Segment(s.x, s.z).gameObject.activeSelf));
		TestWorld.Step(2, 0.5f);

		Transform pool = Pool;
		Assert.All(StartBlock(), s => Assert.False(Segment(s.x, s.z).gameObject.activeSelf));
		Assert.All(StartBlock(), s => Assert.Empty(Placed(s.x, s.z)));
		// Same count here and the parent check below mean the pool holds exactly the built
		// objects, with nothing pooled twice or lost.
		Assert.Equal(built.Count, pool.childCount);
		Assert.All(built, g => Assert.True(g.transform.parent == pool && !g.activeSelf && g.GetComponent<Renderer>().sharedMaterial != m_map.lockMaterial));

		// Rebuilding from the pool must put every object back in the same place, which the layout
		// comparison checks.
		m_view.KeepSegmentsSurrounding(0, 0, CAMERA_STATE.LOCAL);

		Assert.Equal(before, StartBlock().Select(s => Layout(s.x, s.z)).ToArray());
		// The rebuilt block needs every pooled object again, so the pool gives all of them out.
		Assert.All(built, g => Assert.True(g.activeInHierarchy));
		Assert.Equal(0, pool.childCount);
		Assert.True(Segment(2, 1).gameObject.activeSelf);
		// The 15 segments in view hold each road cell once.
		Assert.Equal(tiles + new[] { -2, 2 }.Sum(x => Enumerable.Range(-1, 3).Sum(z => GameManager.GetRoadCoordsInSegment(x, z).Count)),
			SaveFile.Instance.roadCoordinates.Count);
		Assert.Equal(SaveFile.Instance.roadCoordinates.Count, SaveFile.Instance.roadCoordinates.Select(t => t.roadCoords).Distinct().Count());
	}

	[Fact]
	public void BeyondFortySegmentsExpiredOnesAreDestroyedAndRebuiltWhenSeenAgain()
	{
		BuildMain();
		m_map.LoadMap(true);
		string before = Layout(0, 0);
		List<GameObject> built = Placed(0, 0);
		// Each call keeps 15 segments, and the ranges around x = 0, 5 and 10 do not overlap,
		// giving 45, more than forty, so the origin's objects are expected to be destroyed rather
		// than pooled.
		foreach (int x in new[] { 0, 5, 10 })
		{
			m_view.KeepSegmentsSurrounding(x, 0, CAMERA_STATE.LOCAL);
		}

		// 22 half-second steps, 11 s, past the 10.5 s at which the previous test saw segments
		// hidden.
		TestWorld.Step(22, 0.5f);

		// Unity's == reports destroyed objects as null.
		Assert.All(built, g => Assert.True(g == null));
		Assert.Empty(Placed(0, 0));
		Assert.Equal(0, Pool.childCount);

		m_view.KeepSegmentsSurrounding(0, 0, CAMERA_STATE.LOCAL);
		// Rebuilt from the seed alone, the layout matches the destroyed one.
		Assert.Equal(before, Layout(0, 0));
		Assert.True(Segment(0, 0).gameObject.activeSelf);
	}

	[Fact]
	public void ThePoolHandsOutItsCopiesFirstThenNewOnesAndTakesThemBack()
	{
		GameObject filler = Prefab("Filler");
		// The pool is preloaded with two copies of the filler prefab when Main starts.
		BuildMain(SEED, new GameObjectManager.PooledObject(filler, 2));
		Transform pool = Pool;
		GameObject[] pooled = Enumerable.Range(0, pool.childCount).Select(i => pool.GetChild(i).gameObject).ToArray();
		Assert.Equal(new[] { "Filler", "Filler" }, pooled.Select(g => g.name));
		Assert.All(pooled, g => Assert.False(g.activeSelf));

		GameObject first = GameObjectManager.GetObjectFromPool(filler);
		GameObject second = GameObjectManager.GetObjectFromPool(filler);
		GameObject third = GameObjectManager.GetObjectFromPool(filler);
		// Preloaded copies are handed out first and in order; the third request creates a new
		// instance, recognised by Unity's (Clone) name.
		Assert.Equal(pooled, new[] { first, second });
		Assert.True(first.activeSelf);
		Assert.Equal("Filler(Clone)", third.name);

		// Returning a copy renames it like a preloaded one, and the next request reuses it instead
		// of instantiating.
		GameObjectManager.AddObjectToPool(third);
		Assert.Equal("Filler", third.name);
		Assert.False(third.activeSelf);
		Assert.Same(pool, third.transform.parent);
		Assert.Same(third, GameObjectManager.GetObjectFromPool(filler));
	}

	[Fact]
	public void BuyingAnOfferedSegmentOpensItToCatsAndMovesTheBounds()
	{
		BuildUnlockScene();
		// (1, 0) borders the open origin and a token is held, so its widget is offered.
		UISegmentUnlockItem widget = Widget(1, 0);
		Assert.True(widget.unlockedImage.activeSelf);

		// The refusal theory shows that passing 0 here gives the CityBlocks message, while 1 leads
		// to this question.
		widget.ButtonClick(1);
		Assert.Equal(L10n.Get(L10n.LocaleSection.GlobalMessages, "AreYouSureTitle", new string[0]), m_dialog.titleText.text);
		// Confirming performs the purchase at once; the asserts follow without a Step.
		m_dialog.PositiveButton();

		Assert.True(SaveFile.Instance.IsSegmentUnlocked(1, 0));
		Assert.All(GameManager.GetRoadCoordsInSegment(1, 0), t => Assert.True(t.unlocked));
		Assert.DoesNotContain(Placed(1, 0), g => Kind(g) == "Cloud" || g.GetComponent<Renderer>().sharedMaterial == m_map.lockMaterial);
		// The new segment closes its three exits to locked neighbours, the origin opens its exit to it.
		Assert.Equal(3, Placed(1, 0).Count(g => Kind(g) == "Barricade"));
		// The origin's exit at x = 14, facing (1, 0), loses its barricade.
		Assert.DoesNotContain(Placed(0, 0), g => Kind(g) == "Barricade" && g.transform.position.x == 14f);
		// One enemy cat comes in on the new segment's road.
		GameObject enemy = Assert.Single(m_entities.m_entities);
		Assert.True(enemy.GetComponent<EntityStats>().isEnemyCat);
		// Cells 15 to 29 in x are segment (1, 0)'s range.
		Assert.InRange(enemy.transform.position.x, 15f, 29f);
		// 20 points plus 5 for the unlock less the price of 10; the next costs 15; the token is spent.
		Assert.Equal(15, ScoreManager.GetSpendableScore());
		// After the purchase the price rises from 10 to 15.
		Assert.Equal(15, SaveFile.Instance.NextSegmentCost);
		Assert.True(Widget(-1, 0).lockedImage.activeSelf);
		// One frame with the camera far away removes the widget, which Unity's == then reports as
		// null.
		m_rig.transform.position = new Vector3(200f, 0f, 0f);
		TestWorld.Step();
		Assert.True(widget == null);
		// Tier 2 widens the camera bounds to 4 segments x 15 x 1.5 around the origin's centre.
		Assert.Equal(7.5f + 45f, m_rig.transform.position.x, 3);
	}

	[Theory]
	[InlineData(false, 5, 1, "InsufficientSpendingScoreTitle")]
	[InlineData(false, 20, 0, "CityBlocksTitle")]
	[InlineData(true, 20, 1, "RestrictionTitle")]
	public void AClickThatCannotBuyOnlyExplainsWhy(bool lite, int score, int unlocked, string title)
	{
		BuildUnlockScene();
		m_version.isLiteVersion = lite;
		// Overrides the 20 points BuildUnlockScene set, and LoadScore reads the new value.
		SaveFile.Instance.score = score;
		ScoreManager.LoadScore();

		Widget(1, 0).ButtonClick(unlocked);
		Assert.Equal(L10n.Get(L10n.LocaleSection.GlobalMessages, title, new string[0]), m_dialog.titleText.text);
		// Confirming a refusal only closes it: nothing is bought, the cost stays 10 and the score
		// is untouched.
		m_dialog.PositiveButton();
		TestWorld.Step();

		Assert.False(SaveFile.Instance.IsSegmentUnlocked(1, 0));
		Assert.Equal(10, SaveFile.Instance.NextSegmentCost);
		Assert.Equal(score, ScoreManager.GetSpendableScore());
	}

	void Buy(int x, int z)
	{
		// Click, confirm, then a frame so the widgets refresh their offers before the next check.
		Widget(x, z).ButtonClick(1);
		m_dialog.PositiveButton();
		TestWorld.Step();
	}

	[Fact]
	public void OnlyEdgeNeighboursOfOpenSegmentsWithinTheNextTierAreOfferedWhileTokensRemain()
	{
		BuildUnlockScene();
		// (2, 0), tier 3, came into view with the camera but borders no open segment yet.
		Assert.All(StartBlock().Append((x: 2, z: 0)).Where(s => s != (0, 0)),
			s => Assert.Equal(Mathf.Abs(s.x) + Mathf.Abs(s.z) == 1, Widget(s.x, s.z).unlockedImage.activeSelf));

		// A second token is given first, so one remains after (1, 0) is bought.
		SegmentUnlockManager.Get().UnlockNewSegment(1);
		Buy(1, 0);
		Assert.Equal(1, SegmentUnlockManager.Get().GetSegmentsToUnlock());
		// (2, 0) now borders open (1, 0), while (2, 1) has no open neighbour.
		Assert.True(Widget(2, 0).unlockedImage.activeSelf);
		Assert.False(Widget(2, 1).unlockedImage.activeSelf);

		// Spending the last token takes every offer back.
		Buy(2, 0);
		Assert.True(SaveFile.Instance.IsSegmentUnlocked(2, 0));
		Assert.All(SegmentUnlockManager.Get().m_segmentUnlockUIItems, w => Assert.True(w.lockedImage.activeSelf && !w.unlockedImage.activeSelf));
	}

	[Fact]
	public void TheThirdOpenSegmentCompletesItsTaskOnceAfterTheTaskIsEnabled()
	{
		BuildUnlockScene();
		int sent = 0;
		// Counts every TaskC3rdSegment message, whatever its arguments.
		Messenger<string, bool>.AddListener("TaskC3rdSegment", (name, done) => sent++);

		// Segments are opened straight through the save, without widgets or points; this first one
		// opens before the task is enabled.
		SaveFile.Instance.UnlockSegment(1, 0, true);
		Messenger.Broadcast("TaskE3rdSegment");
		// Enabling the task with only two open segments sends nothing.
		Assert.Equal(0, sent);
		SaveFile.Instance.UnlockSegment(0, 1, true);
		SaveFile.Instance.UnlockSegment(-1, 0, true);

		// The third open segment sends the message exactly once.
		Assert.Equal(1, sent);
		// The diagonal neighbour (1, 1) shares no exit: each open segment keeps only barricades facing locked ones.
		Assert.Equal(3, Placed(1, 0).Count(g => Kind(g) == "Barricade"));
		// The origin's neighbours (1, 0), (0, 1) and (-1, 0) are open, so only its exit toward (0,
		// -1) keeps a barricade.
		Assert.Equal(1, Placed(0, 0).Count(g => Kind(g) == "Barricade"));
	}
}
