using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class EntityController : MonoBehaviour {
	// The cats in the game
	public List<GameObject> m_entities = new List<GameObject>();
	public List<GameObject> potentialParents = new List<GameObject>();

	// Cat prefab
	private GameObject m_catBase;
	private int breedType;
	
	// Enemy prefab
	private GameObject m_mouseBase;
	
	public int totalCats = 0;

	// Game objects under scene root
	private GameObject m_sceneRoot;

	private static EntityController m_instance;
	
	private bool m_UIActive = false;

	// Time passed
	public float timePassed = 0f;

	// Time after which there is a chance for a new cat to spawn
	public float randomCatCheckIncrement;

	// Time after which there is a chance for a new enemy to spawn
	public float randomEnemyIncrement;

	// Time spawning of a new cat
	public float timeUntilRandomCatCheck;
	
	// Time spawning of a new enemy
	public float timeUntilRandomEnemy;

	// Overall Happiness needed for new cat to join
	public float overallHappinessNeededForNewCat;

	// Overall Happiness needed for new segment to unlock
	public float overallHappinessNeededForNewSegment;

	// Whether the task cat number message has been enabled
	private bool m_sendTaskCatNumber = false;

	// Reference to save file
	private SaveFile m_saveFile;

	/* The possible materials for spawning a cat */
	public Material[] catMaterialPool;
	
	// Use this for initialization
	void Start () 
	{		
		m_sceneRoot = GameManager.s_MainSceneRoot;
		
		// Get catBase resource
		m_catBase = (GameObject) Resources.Load("CatWrapper_Resource");
		
		// Get mouseBase resource
		m_mouseBase = (GameObject) Resources.Load("MouseWrapper_Resource");
		
		// Get reference to save file
		m_saveFile = SaveFile.Instance;
		
		m_instance = this;
	}

	void OnEnable()
	{
		Messenger<int, int>.AddListener ("SegmentUnlockedSpawnEnemies", this.SpawnEnemyCats);
		Messenger.AddListener("TaskECatNumber", this.EnableTaskCatNumber);
	}

	void OnDisable()
	{
		Messenger<int, int>.RemoveListener ("SegmentUnlockedSpawnEnemies", this.SpawnEnemyCats);

		// If the cat-number task is missing or already complete, its listener is not removed here.
		// Completion in SpawnEntity already removes it.
		List<Task> tasks = TaskManager.Get().GetAllTasks();
		
		Task cTask = tasks.Find(t => t.taskEnabledMessageEnum == MessageNames.TASK_MESSAGES.TASK_E_CAT_NUMBER);
		
		if (cTask != null && !cTask.complete) 
		{
			Messenger.RemoveListener("TaskECatNumber", this.EnableTaskCatNumber);
		}
	}

	void Update()
	{
		// The lite version stops spawning random cats once totalCats reaches 6. Both timers are
		// kept in the save file, so progress toward the next cat carries across sessions.
		if (!GameManager.Version.IsLiteVersion() || (GameManager.Version.IsLiteVersion() && totalCats < 6))
		{
			if (GetAverageHappiness() > this.overallHappinessNeededForNewCat)
			{
				m_saveFile.timeInHappinessNeededForNewCat += Time.deltaTime;
			}
			
			// Randomly check to add new cat to the entities list.
			if (m_saveFile.timeInHappinessNeededForNewCat > this.timeUntilRandomCatCheck)
			{
				SpawnEntity(ENTITY_SPAWN_TYPE.RANDOM);  // Randomly spawn a new cat.
				
				Debug.Log(string.Format("[EntityController.cs] A new cat has joined, as city has been at average happiness for {0} seconds.", timeUntilRandomCatCheck));
				UINotifications.Get().AddNotification(NormalNotificationEnum.CAT_ENTER_CITY, new string[]{SaveFile.Instance.cityName});

				// Reset timer counters
				m_saveFile.timeInHappinessNeededForNewCat = 0;
			}
		}	

		if (GetAverageHappiness() > this.overallHappinessNeededForNewSegment)
		{
			m_saveFile.timeInHappinessNeededForNewSegment += Time.deltaTime;
		}
		
		// The segment timer is compared against timeUntilRandomCatCheck, the same threshold the
		// cat spawn uses.
		if (m_saveFile.timeInHappinessNeededForNewSegment > this.timeUntilRandomCatCheck)
		{
			SegmentUnlockManager.Get().UnlockNewSegment(1); // Unlock one new segment
			
			Debug.Log(string.Format("[EntityController.cs] A new segment can be unlocked, as city has been at average happiness for {0} seconds.", timeUntilRandomCatCheck));
			UINotifications.Get().AddNotification(NormalNotificationEnum.NEW_SEGMENT, new string[0]);
			
			// Reset timer counters
			m_saveFile.timeInHappinessNeededForNewSegment = 0;
		}
				
		// Add a new enemy into the game
		if (timePassed > this.timeUntilRandomEnemy)
		{
			int enemies = 0;
			
			for (int i = 0; i < m_entities.Count; i++)
			{
				EntityStats stats = m_entities[i].GetComponent<EntityStats>();
				
				if (stats.isEnemy)
				{
					enemies++;
				}
			}
			
			MapGenerator map = this.GetComponent<MapGenerator>();

			// Enemies are capped at two per map segment. The threshold still advances when the cap
			// blocks a spawn.
			if (enemies < (map.segmentCount * 2))
			{
				SpawnEntity(ENTITY_SPAWN_TYPE.ENEMYMISC);
				UINotifications.Get().AddNotification(NormalNotificationEnum.RAT_ENTER, new string[0]);
			}
			
			this.timeUntilRandomEnemy += this.randomEnemyIncrement;
		}
		else
		{
			this.timePassed += Time.deltaTime;
		}
	}

	void EnableTaskCatNumber()
	{
		m_sendTaskCatNumber = true;
	}

	public static EntityController Get()
	{
		return m_instance;
	}

	public void SetUIOpen(bool value)
	{
		m_UIActive = value;
	}
	
	/// <summary>
	/// Rebuilds an entity from saved stats. Flags passed in here override whatever
	/// SetEntityStatsFromSave set.
	/// </summary>
	public void SpawnEntityFromSave(Vector3 position, EntityStatItem stats, float parentKittenCooldownTimer, bool isEnemyCat, bool isEnemy, bool isKitten)
	{
		GameObject newEntity = null;
		
		if (!isEnemy)
		{
			newEntity = GameObjectManager.GetObjectFromPool(m_catBase); 
		}
		else
		{
			newEntity = GameObjectManager.GetObjectFromPool(m_mouseBase); 
		}
		
		newEntity.transform.position = position;
		// Rotation always comes from the cat prefab, even for mice.
		newEntity.transform.rotation = m_catBase.transform.rotation;
		newEntity.transform.parent = m_sceneRoot.transform;
		
		EntityStats entityStats = newEntity.GetComponent<EntityStats>();

		entityStats.SetEntityStatsFromSave(stats);

		// A user action was done AFTER the last save, to set the wander action to the cat
		if (stats.action == ENTITY_STATE.MATING)
		{
			EntityBehaviour entBehavior = newEntity.GetComponent<EntityBehaviour>();
			
			if (entBehavior != null)
			{
				entBehavior.CatUserAction(ENTITY_STATE.WANDER);
			}
		}
		
		// Initial parameter when entity was spawned from save data
		entityStats.isEnemyCat = isEnemyCat;
		entityStats.isEnemy = isEnemy;
		entityStats.isKitten = isKitten;
		entityStats.ParentKittenCooldownTimer = parentKittenCooldownTimer;

		// Only non-enemies add to totalCats here. Kittens are counted too, and their tag is forced
		// to "Cat" below.
		if (entityStats.isEnemyCat || entityStats.isEnemy)
		{
			newEntity.tag = "Enemy";
		}
		else
		{
			totalCats++;
		}
		
		// If the entity spawned is a kitten
		if (entityStats.isKitten)
		{
			newEntity.tag = "Cat";
			// Kittens are drawn at half scale, with the model lowered to keep it on the ground.
			newEntity.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

			entityStats.model.transform.localPosition = new Vector3(0f, -0.45f, 0f);
		}
		
		m_entities.Add(newEntity);
	}

	/// <summary>
	/// Returns null for any index outside the list.
	/// </summary>
	public GameObject GetEntity(int index)
	{
		if (index >= 0 && index < m_entities.Count)
		{
			return m_entities[index];
		}
		
		return null;
	}
	
	public bool SpawnEntity(ENTITY_SPAWN_TYPE type, List<RoadCoords> roadCoords = null, GameObject parent1 = null, GameObject parent2 = null)
	{
		bool foundPosition = false;
		int  j = 0;
		bool spawnEntity = true;

		if (roadCoords == null || (roadCoords != null && roadCoords.Count == 0))
		{
			roadCoords = SaveFile.Instance.roadCoordinates;
		}

		// Picks road tiles at random until one is both unlocked and safe to spawn on. If no tile
		// qualifies, this loop never ends.
		while (!foundPosition)
		{
			// The int overload of Random.Range excludes its upper bound, so Count lets every
			// entry in roadCoords, the last too, be picked.
			j = Random.Range(0, roadCoords.Count);
			
			if (roadCoords[j].unlocked && roadCoords[j].safeSpawn)
			{
				foundPosition = true;
			}
		}

		GameObject newEntity = null;	
		
		if (type == ENTITY_SPAWN_TYPE.ENEMYMISC)
		{
			newEntity = GameObjectManager.GetObjectFromPool(m_mouseBase); 
		}
		else
		{
			newEntity = GameObjectManager.GetObjectFromPool(m_catBase); 
		}
		
		if (type == ENTITY_SPAWN_TYPE.PARENT)
		{
			AIController tempAI = parent1.GetComponent<AIController>();
			
			newEntity.transform.position = new Vector3(tempAI.roadCoord.x, 0.3f, tempAI.roadCoord.y);
		}
		else
		{
			newEntity.transform.position = new Vector3(roadCoords[j].roadCoords.x, 0.3f, roadCoords[j].roadCoords.y);
		}

		newEntity.transform.rotation = m_catBase.transform.rotation;
		newEntity.transform.parent = m_sceneRoot.transform;
		
		EntityStats entityStats = newEntity.GetComponent<EntityStats>();
		
		switch (type)
		{
		case ENTITY_SPAWN_TYPE.RANDOM:			  
			entityStats.Init(false, false);
			break;
		case ENTITY_SPAWN_TYPE.PARENT:
			// A PARENT spawn needs both parents. Position is read from parent1 before this check,
			// so parent1 must not be null.
			if (parent1 != null && parent2 != null)
			{
				EntityStats[] parentEntityStats = new EntityStats[2] {parent1.GetComponent<EntityStats>(), parent2.GetComponent<EntityStats>()};

				// When breeding fails, the new object goes straight back to the pool and is not
				// added to m_entities. Both parents are still released back to wandering
				// afterwards.
				bool didMate = entityStats.Init(parent1, parent2);

				if (!didMate)
				{
					GameObjectManager.AddObjectToPool(newEntity);

					Debug.Log("Mating failed");					
					UINotifications.Get().AddNotification(NormalNotificationEnum.MATING_FAILED,  new string[] {parentEntityStats[0].GetName(), parentEntityStats[1].GetName()});

					spawnEntity = false;
				}
				else
				{
					ScoreManager.UpdateScore(ScoringEvents.CAT_BRED, 1);
					UINotifications.Get().AddNotification(NormalNotificationEnum.MATING_SUCCESSFUL,  new string[] {parentEntityStats[0].GetName(), parentEntityStats[1].GetName(), entityStats.GetName()});
				}
				
				StartCoroutine(MatingDelay(parent1, parent2));
			}

			break;
		case ENTITY_SPAWN_TYPE.ENEMYCAT:
			entityStats.Init(true, false);
			break;
		case ENTITY_SPAWN_TYPE.ENEMYMISC:
			entityStats.Init(false, true);			
			break;
		}
		
		// Whether or not the spawn succeeded, the cat count and task check below always run.
		if (spawnEntity)
		{
			m_entities.Add(newEntity);
			
			if (m_UIActive)
			{
				Messenger.Broadcast("CatsChanged");
			}
		}

		// totalCats is recounted from scratch rather than adjusted, so it stays consistent however
		// the list changed. Kittens count as cats here, while enemy cats and other enemies do not.
		totalCats = 0;

		// Work out how many cats we have in total
		foreach (GameObject item in m_entities)
		{
			EntityStats stats = item.GetComponent<EntityStats>();

			if (stats != null && !stats.isEnemyCat && !stats.isEnemy)
			{
				totalCats ++;
			}
		}

		// The cat-number task fires once, when five or more cats exist after the message enabled
		// it. The listener is dropped here so it cannot re-arm.
		if (m_sendTaskCatNumber && totalCats >= 5)
		{
			Messenger<string, bool>.Broadcast("TaskCCatNumber", "TaskCCatNumber", true);	

			Messenger.RemoveListener("TaskECatNumber", this.EnableTaskCatNumber);
			
			m_sendTaskCatNumber = false;
		} 
		
		return spawnEntity;
	}
	
	public void RemoveEntity(GameObject entity)
	{
		GameObjectManager.AddObjectToPool(entity);
		m_entities.Remove(entity);

		totalCats = 0;
		
		// Work out how many cats we have in total
		foreach (GameObject item in m_entities)
		{
			EntityStats stats = item.GetComponent<EntityStats>();
			
			if (stats != null && !stats.isEnemyCat && !stats.isEnemy)
			{
				totalCats ++;
			}
		}
		
		if (m_UIActive)
		{
			Messenger.Broadcast("CatsChanged");
		}
		
		// Losing the last non-enemy entity ends the game, even if enemies remain.
		if (totalCats == 0)		
		{
			GameOverMessage();	
		}
	}

	public static void GameOverMessage()
	{
		GlobalMessageManager.Get().SendInGameGlobalMessage(
			L10n.Get(L10n.LocaleSection.GlobalMessages, "GameOverTitle", new string[0]),
			
			L10n.Get(L10n.LocaleSection.GlobalMessages, "GameOverMessage", new string[] {ScoreManager.GetScore().ToString()}),
			
			L10n.Get(L10n.LocaleSection.GlobalMessages, "PlayAgainButton", new string[0]),
			
			L10n.Get(L10n.LocaleSection.GlobalMessages, "ExitButton", new string[0]),
			
			() => {GameManager.NewGame();}, 
			
			() => {GameManager.ExitGame(true);}
		);		
	}

	/// <summary>
	/// Averages happiness over adult cats only, then subtracts 3 for each non-cat enemy, with a
	/// floor of 0. For example, cats at 60 and 40 with two mice give 50 - 6 = 44.
	/// </summary>
	public float GetAverageHappiness()
	{
		float averageHappiness = 0f;		
		int   cats             = 0;
		int   enemies          = 0;
		
		// Work out how many cats we have in total
		foreach (GameObject item in m_entities)
		{
			EntityStats stats = item.GetComponent<EntityStats>();

			if (stats != null)
			{
				if (!stats.isKitten && !stats.isEnemyCat && !stats.isEnemy)
				{
					averageHappiness += stats.GetHappiness();
					cats++;
				}
				else if (stats.isEnemy && !stats.isEnemyCat)
				{
					enemies++;
				}
			}
		}
		
		// With no adult cats the sum stays 0, which avoids dividing by zero. The mouse penalty
		// then clamps the result to 0.
		if (cats > 0)
		{
			averageHappiness /= cats;
		}
		
		// Reduce average by 3 for each Mouse that is in the game
		averageHappiness -= enemies * 3;

		if (averageHappiness < 0)
		{
			averageHappiness = 0;
		}

		return averageHappiness;
	}

	/// <summary>
	/// The number of enemy cats spawned per newly unlocked segment is fixed at one.
	/// </summary>
	void SpawnEnemyCats(int segmentX, int segmentZ)
	{
		List<RoadCoords> roadCoords = GameManager.GetRoadCoordsInSegment(segmentX, segmentZ);
		int enemyCats = 1;

		for (int i = 0; i < enemyCats; i++)
		{
			SpawnEntity(ENTITY_SPAWN_TYPE.ENEMYCAT, roadCoords);
			UINotifications.Get().AddNotification(NormalNotificationEnum.ENEMY_CAT, new string[0]);
		}
	}
	
	/// <summary>
	/// Releases the parents one after another: the first after 1 second, the second 2 seconds
	/// later.
	/// </summary>
	IEnumerator MatingDelay(GameObject parent1, GameObject parent2)
	{
		EntityBehaviour catBehaviour1 = parent1.GetComponent<EntityBehaviour>();
		EntityBehaviour catBehaviour2 = parent2.GetComponent<EntityBehaviour>();
		
		yield return new WaitForSeconds(1);	
		catBehaviour1.CatReachedMaxNeedValue(ENTITY_STATE.WANDER);
		yield return new WaitForSeconds(2);
		catBehaviour2.CatReachedMaxNeedValue(ENTITY_STATE.WANDER);
	}
}
