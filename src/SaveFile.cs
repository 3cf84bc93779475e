using UnityEngine;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

/// <summary>
/// The city in progress, held in one shared instance and stored as XML (XMLSerializer) beside the
/// options file. Every public field is saved. Save refreshes each part from its live object and
/// keeps the loaded value for the parts whose object is not there (e.g. saving from the menu).
/// </summary>
[System.Serializable]
public class SaveFile {

	[System.NonSerialized]
	private static SaveFile s_instance;
	[System.NonSerialized]
	private static string s_fileDir = string.Format("{0}\\Save", Application.persistentDataPath);
	[System.NonSerialized]
	private static string s_filePath = s_fileDir + "\\Save.xml";

	/// <summary>
	/// A new city starts with this many cats; the loading screen shows the same number for it.
	/// </summary>
	private const int FIRST_CATS = 2;
	private const int MAX_SEED = 100000;
	private const int FIRST_SEGMENT_COST = 10;
	private const int SEGMENT_COST_INCREASE = 5;

	public string cityName;
	public int seed;
	public int score;
	public int scoreSpent;
	public int compassState;
	public int cameraRotationIndex;
	public int segmentsToUnlock;
	public int nextSegmentCost = FIRST_SEGMENT_COST;
	/// <summary>
	/// The highest tier of any unlocked segment; the origin segment is tier 1.
	/// </summary>
	public int tiersUnlocked = 1;
	public float timeInHappinessNeededForNewCat;
	public float timeInHappinessNeededForNewSegment;

	public List<Vector2> unlockedSegments = new List<Vector2>();
	public List<RoadCoords> roadCoordinates = new List<RoadCoords>();
	public List<SerializableEntityData> entityData = new List<SerializableEntityData>();
	public List<SerializableTaskData> taskData = new List<SerializableTaskData>();
	public List<SerializableNotificationData> normalNotificationData = new List<SerializableNotificationData>();

	/// <summary>
	/// True when the last LoadSave found no save to read.
	/// </summary>
	private bool m_newGame;

	// XmlSerializer needs a public constructor.
	public SaveFile () {
	}

	/// <summary>
	/// Lazily creates the shared instance from the save on disk, so a Save before any Load keeps
	/// the saved city. The instance itself is never replaced: loading copies into it, because
	/// EntityController keeps a reference to it.
	/// </summary>
	public static SaveFile Instance {
		get {
			if (s_instance == null) {
				s_instance = new SaveFile();
				s_instance.LoadSave();
			}
			return s_instance;
		}
	}

	public int Seed {
		get { return seed; }
	}

	public int TiersUnlocked {
		get { return tiersUnlocked; }
	}

	public int NextSegmentCost {
		get { return nextSegmentCost; }
	}

	public static bool Exists() {
		return File.Exists(s_filePath);
	}

	public static void Delete() {
		if (File.Exists(s_filePath)) {
			File.Delete(s_filePath);
			Debug.Log("[SaveFile.cs] Save file deleted!");
		}
	}

	/// <summary>
	/// Reads the save into this instance. With no save, or one that cannot be read, every field
	/// gets its fresh value and only the origin segment is unlocked; the city's name, seed and cats
	/// are chosen by Load.
	/// </summary>
	public void LoadSave() {
		SaveFile loaded = null;
		if (File.Exists(s_filePath)) {
			// Gives null (and logs why) when the file is not a save.
			loaded = XMLSerializer.Deserialize<SaveFile>(File.ReadAllBytes(s_filePath));
		}
		m_newGame = loaded == null;
		if (m_newGame) {
			loaded = new SaveFile();
			// Added here rather than in the field's initialiser, which XmlSerializer would append to.
			loaded.unlockedSegments.Add(Vector2.zero);
		} else {
			Debug.Log("[SaveFile.cs] Save file loaded successfully!");
		}

		foreach (FieldInfo field in typeof(SaveFile).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			field.SetValue(this, field.GetValue(loaded));
		}
	}

	/// <summary>
	/// Reads the save and brings the main scene up from it: a new city gets a name, a seed, the 3 by
	/// 3 start map and its first cats; a saved one gets its cats back (its segments are built as
	/// they come into view).
	/// </summary>
	public void Load() {
		LoadSave();

		bool newGame = IsNewGame();
		if (newGame) {
			cityName = CatNames.NewCity();
			seed = Random.Range(0, MAX_SEED);
		}

		GameManager.s_MapGenerator.LoadMap(newGame);

		EntityController entities = EntityController.Get();
		if (newGame) {
			for (int i = 0; i < FIRST_CATS; i++) {
				entities.SpawnEntity(ENTITY_SPAWN_TYPE.RANDOM);
			}
		} else {
			foreach (SerializableEntityData data in entityData) {
				entities.SpawnEntityFromSave(data.position.ToVector3(), data.stats, data.parentKittenCooldown, data.isEnemyCat, data.isEnemy, data.isKitten);
			}
		}

		ScoreManager.LoadScore();
		SegmentUnlockManager.Get().SetSegmentsToUnlock(segmentsToUnlock);

		CameraController cameraController = GameManager.s_CameraManager;
		cameraController.CameraRotationIndex = cameraRotationIndex;
		cameraController.AlignCameraToIndex();

		Messenger.Broadcast(MessageNames.GAME_BOUNDS_CHANGED);
	}

	/// <summary>
	/// Refreshes each part from its live object where that object exists, then writes the file.
	/// </summary>
	public void Save() {
		EntityController entities = EntityController.Get();
		if (entities != null) {
			entityData = new List<SerializableEntityData>();
			foreach (GameObject entity in entities.m_entities) {
				EntityStats stats = entity.GetComponent<EntityStats>();
				entityData.Add(new SerializableEntityData(stats.GetEntityStats(), entity.transform.position, stats.ParentKittenCooldownTimer, stats.isEnemyCat, stats.isEnemy, stats.isKitten));
			}
		}

		UINotifications notifications = UINotifications.Get();
		if (notifications != null) {
			List<NormalNotificationEnum> types = notifications.GetCurrentNotifications();
			List<string[]> fillers = notifications.GetTemplateFillers();
			normalNotificationData = new List<SerializableNotificationData>();
			// The window only needs the type and fillers back; its text comes from the locale.
			for (int i = 0; i < types.Count; i++) {
				normalNotificationData.Add(new SerializableNotificationData(null, null, fillers[i], 0f, types[i]));
			}
		}

		TaskManager taskManager = TaskManager.Get();
		if (taskManager != null) {
			taskData = new List<SerializableTaskData>();
			foreach (Task task in taskManager.GetAllTasks()) {
				taskData.Add(new SerializableTaskData(task.taskID, task.complete, task.failed, task.inProgress, task.hasNotMetRequirments));
			}
		}

		// The scores are static and outlive the game, so they are only taken while it runs.
		if (Object.FindObjectOfType(typeof(ScoreManager)) != null) {
			score = ScoreManager.GetScore();
			scoreSpent = ScoreManager.GetScoreSpent();
		}

		UIHud hud = (UIHud) Object.FindObjectOfType(typeof(UIHud));
		if (hud != null) {
			compassState = hud.SaveCompassState();
		}

		SegmentUnlockManager unlockManager = SegmentUnlockManager.Get();
		if (unlockManager != null) {
			segmentsToUnlock = unlockManager.GetSegmentsToUnlock();
		}

		CameraController cameraController = (CameraController) Object.FindObjectOfType(typeof(CameraController));
		if (cameraController != null) {
			cameraRotationIndex = cameraController.CameraRotationIndex;
		}

		if (!Directory.Exists(s_fileDir)) {
			Directory.CreateDirectory(s_fileDir);
		}
		// Gives null (and logs why) when serialization fails; the old file is then kept.
		byte[] data = XMLSerializer.Serialize<SaveFile>(this);
		if (data != null) {
			File.WriteAllBytes(s_filePath, data);
			Debug.Log("[SaveFile.cs] Game saved successfully!");
		}
	}

	public bool IsNewGame() {
		return m_newGame;
	}

	/// <summary>
	/// The saved colony's size: kittens count, enemies do not (as EntityController's totalCats).
	/// </summary>
	public int GetCatPopulation() {
		int cats = 0;
		foreach (SerializableEntityData data in entityData) {
			if (!data.isEnemyCat && !data.isEnemy) {
				cats++;
			}
		}
		return cats;
	}

	public bool IsSegmentUnlocked(int x, int z) {
		foreach (Vector2 segment in unlockedSegments) {
			if (segment.x == x && segment.y == z) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Records the segment and raises tiersUnlocked to its tier (as MapGenerator.TierFromSegment:
	/// one plus the larger axis distance from the origin). With sendMessages the map, the enemy
	/// spawner and both cameras are told, and the unlock is scored; they are told in that order
	/// because the enemy cats spawn on the road tiles the map has just unlocked.
	/// </summary>
	public void UnlockSegment(int x, int z, bool sendMessages) {
		if (!IsSegmentUnlocked(x, z)) {
			unlockedSegments.Add(new Vector2(x, z));
		}

		int tier = Mathf.Max(Mathf.Abs(x), Mathf.Abs(z)) + 1;
		if (tier > tiersUnlocked) {
			tiersUnlocked = tier;
		}

		if (sendMessages) {
			Messenger<int, int>.Broadcast(MessageNames.SEGMENT_UNLOCKED, x, z);
			Messenger<int, int>.Broadcast(MessageNames.SEGMENT_UNLOCKED_SPAWN_ENEMIES, x, z);
			Messenger.Broadcast(MessageNames.GAME_BOUNDS_CHANGED);
			ScoreManager.UpdateScore(ScoringEvents.UNLOCKED_SEGMENT);
		}
	}

	/// <summary>
	/// Each bought segment makes the next one cost SEGMENT_COST_INCREASE more.
	/// </summary>
	public void IncreaseSegmentUnlockCost() {
		nextSegmentCost += SEGMENT_COST_INCREASE;
	}
}
