/*
 * Keeps one cat's stats and needs and advances them over time. A cat gets its base stats in one of
 * three ways: from Init's random rolls, from Init with two parents (averaged and shifted by life
 * events), or from SetEntityStatsFromSave. The first two end in InitBase, which picks the
 * personality, fills the needs and marks the cat alive. For a living adult player cat, Update runs
 * one tick every timePerTick seconds: ProcessNeeds may auto-request food or sleep, the current
 * action raises or drains fullness and alertness, animator flags follow that action, and happiness
 * is recomputed. Totals are the base stats plus building passives, and coroutines reset the
 * request and score flags after fixed waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EntityStats : MonoBehaviour
{
	/// <summary>
	/// Fullness and alertness run from 0 to this cap, and every need percentage is taken of it: a
	/// min action percent of 30 means a request fires below 30.
	/// </summary>
	private const int MAX_NEEDS_VALUE = 100;
	private const int MAX_STAT_VALUE = 100;
	
	/// <summary>
	/// ApplyLifeEventModifiers scans this table and adds every entry whose event matches, so two
	/// entries for the same event stack.
	/// </summary>
	[SerializeField]
	public List<CatLifeEventItem> m_catLifeEventValues = new List<CatLifeEventItem>();
	
	/// <summary>
	/// Gains and losses below are applied once per tick, not per second.
	/// </summary>
	public float timePerTick;
	public float baseFullnessGain;
	public float baseFullnessLoss;
	
	public float baseAlertnessGain;
	public float baseAlertnessLoss;
	
	/// <summary>
	/// Below the min action percent a need is auto-requested, and reaching the max done percent
	/// ends that request. These base values are copied into the m_total fields on each spawn, and
	/// only kittens shift them by life events.
	/// </summary>
	public float baseMinFullnessActionPercent;
	public float baseMaxFullnessDonePercent;
	
	public float baseMinAlertnessActionPercent;
	public float baseMaxAlertnessDonePercent;
	
	/// <summary>
	/// AddLifeEvent drops the oldest event once this many are stored.
	/// </summary>
	public int maxLifeEventsStored;
	
	public float parentKittenCooldown;

	public bool isKitten = false;
	public GameObject model;
	public float kittenGrowthCooldown;
	
	public float enemyAttackCooldown;
	public bool isEnemyCat = false;
	public bool isEnemy = false;
	
	/// <summary>
	/// Rolled from 1 to 99 for cats and from 1 to 19 for enemies, because the int form of
	/// Random.Range excludes its maximum.
	/// </summary>
	private float m_baseAggressiveStat = 0.0f;
	private float m_baseLoverStat = 0.0f;
	private float m_baseGreedyStat = 0.0f;
	private float m_baseLazyStat = 0.0f;
	
	private PERSONALITY m_personality;
	
	/// <summary>
	/// Each total is the matching base stat plus building passives, capped at MAX_STAT_VALUE by
	/// CalcTotalStats.
	/// </summary>
	private float m_totalAggresiveStat = 0.0f;
	private float m_totalLoverStat = 0.0f;
	private float m_totalGreedyStat = 0.0f;
	private float m_totalLazyStat = 0.0f;

	private CAT_TEXTURE m_catTexture;
	private CAT_PORTRAIT m_catImage;
	private string m_catName = null;
	private string m_catFirstName = null;
	private string m_catSurname = null;
	private bool uniqueName = false;
	
	private float m_fullness = 0.0f;
	/// <summary>
	/// While a request flag is set, ProcessNeeds does not fire that need again. AddFullness or
	/// AddAlertness clears it when the need is met, and AutoNeedTimer clears it after its wait.
	/// </summary>
	private bool m_sentFullnessRequest = false;
	private float m_alertness = 0.0f;
	private bool m_sentAlertnessRequest = false;
	/// <summary>
	/// Ensures that only one AutoNeedTimer coroutine is started at a time.
	/// </summary>
	private bool m_autoRequestFired = false;
	
	/// <summary>
	/// Limits the plentiful food or sleep event and its score to once per RecentlyFullCooldown
	/// wait.
	/// </summary>
	private bool m_recentlyFullFullness = false;
	private bool m_recentlyFullAlertness = false;
	
	private float m_happiness = 0.0f;

	//Cat Stat modifiers with equipment etc.
	List<BuildingStatItems> m_passiveList = new List<BuildingStatItems>();
	
	private float m_totalMinFullnessActionPercent = 0.0f;
	private float m_totalMaxFullnessDonePercent = 0.0f;
	
	private float m_totalMinAlertnessActionPercent = 0.0f;
	private float m_totalMaxAlertnessDonePercent = 0.0f;

	//Life Event Cat train
	List<CAT_LIFE_EVENTS> m_lifeEvents = new List<CAT_LIFE_EVENTS>();
	
	/// <summary>
	/// Gates the need tick and passive changes. InitBase or SetEntityStatsFromSave sets it, and a
	/// need draining to zero clears it.
	/// </summary>
	private bool m_isAlive = false;
	
	private float m_nextTickTime = 0.0f;
	private float m_parentKittenCooldownTimer = 0.0f;
	private float m_kittenGrowthCooldown = 0.0f;
	private float m_enemyAttackCooldownTimer = 0.0f;
	
	private EntityBehaviour m_entityBehaviour = null;
	private Animator animator = null;
	
	
	// Use this for initialization
	void Start () 
	{
		// The tick in Update sets animator flags, so the Animator must exist on this object or one
		// of its children.
		animator = GetComponentInChildren<Animator>();
	}
	
	public float GetHappiness()
	{
		return m_happiness;
	}
	
	public bool CanMate()
	{
		return m_parentKittenCooldownTimer <= 0;
	}
	
	public float GetRemainingKittenTime()
	{
		return m_kittenGrowthCooldown;
	}
	
	public string GetName()
	{
		return m_catName;
	}
	
	public void AddLifeEvent(CAT_LIFE_EVENTS catLifeEvent)
	{
		// For example, with a maximum of 3 and events [A, B, C], adding D gives [B, C, D].
		if(m_lifeEvents.Count >= maxLifeEventsStored)
		{
			m_lifeEvents.RemoveAt(0);
		}
		
		m_lifeEvents.Add(catLifeEvent);
	}
	
	private SkinnedMeshRenderer m_skinnedMeshRenderer;
	// Update is called once per frame
	void Update ()
	{
		//Check against all the known various cat types (old 'belt' + enemies + kittens)
		if (!isEnemyCat && !isEnemy && !isKitten && Time.time > m_nextTickTime && m_isAlive)
		{
			// Needs are checked before this tick's gain or loss, so requests are judged on the
			// previous tick's values.
			ProcessNeeds();
			
			if (m_entityBehaviour.currentEntityAction == ENTITY_STATE.EATING)
			{
				AddFullness();
				
				animator.SetBool("Eating", true);
			}
			else
			{
				RemoveFullness();
				
				animator.SetBool("Eating", false);
			}
			
			if (m_entityBehaviour.currentEntityAction == ENTITY_STATE.SLEEPING)
			{
				AddAlertness();
				
				animator.SetBool("Sleeping", true);
			}
			else
			{
				RemoveAlertness();
				
				animator.SetBool("Sleeping", false);
			}
			
			if (m_entityBehaviour.currentEntityAction == ENTITY_STATE.MATING)
			{
				animator.SetBool("Mating", true);
			}
			else
			{
				animator.SetBool("Mating", false);
			}
			
			CalcHappiness();

			// The next tick is scheduled from the current time, so a slow frame never causes
			// catch-up ticks: at most one tick runs per frame.
			m_nextTickTime = Time.time + timePerTick;
		}
		
		// These timers run every frame whether or not the cat is alive.
		if (m_parentKittenCooldownTimer > 0.0f)
		{
			m_parentKittenCooldownTimer -= Time.deltaTime;
		}
		
		if(isEnemyCat)
		{
			if (m_enemyAttackCooldownTimer > 0.0f)
			{
				m_enemyAttackCooldownTimer -= Time.deltaTime;
			}
			else
			{
				// Once the cooldown runs out, attacking is re-enabled every frame until
				// ResolveCombat restarts the timer.
				AIController ai = GetComponent<AIController>();
				ai.canAttack = true;
			}
		}
		
		if(isKitten)
		{
			if (m_kittenGrowthCooldown <= 0.0f)
			{
				// A grown kitten gets back the adult tag, scale and model offset that
				// Init(parent1, parent2) changed.
				gameObject.tag = "Selectable";
				gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				model.transform.localPosition = new Vector3(0.0f, -0.18f, 0.0f);
				
				isKitten = false;
			}
			else
			{
				m_kittenGrowthCooldown -= Time.deltaTime;
			}
		}
		
	}
	
	public EntityStatItem GetEntityStats()
	{
		return new EntityStatItem(m_baseAggressiveStat, 
		                       m_baseLoverStat, 
		                       m_baseGreedyStat, 
		                       m_baseLazyStat, 
		                       m_totalAggresiveStat, m_totalLoverStat, m_totalGreedyStat, m_totalLazyStat, 
		                       m_personality, 
		                       m_catTexture, 
		                       m_catImage,
		                       m_catName,
		                       m_entityBehaviour.currentEntityAction,
		                       m_fullness,
		                       m_alertness,
		                       m_happiness,
		                       m_lifeEvents,
		                    	m_totalMinAlertnessActionPercent,
		                    	m_totalMaxAlertnessDonePercent,
		                    	m_totalMinFullnessActionPercent,
		                    	m_totalMaxFullnessDonePercent,
		                    	m_kittenGrowthCooldown);
	}
	
	public void SetParentCatKittenSpawnModifiers()
	{
		// Having a kitten costs each parent 20% of both needs; fullness 60 becomes 48. A need that
		// falls below its min action percent is set to the base minimum and auto-requested at
		// once.
		m_fullness -= m_fullness * 0.2f;
		if(m_fullness < m_totalMinFullnessActionPercent)
		{
			m_fullness = baseMinFullnessActionPercent;
			
			m_entityBehaviour.CatNeedAutoFire(ENTITY_STATE.HUNGRY);
			m_sentFullnessRequest = true;
		}
		
		m_alertness -= m_alertness * 0.2f;
		if(m_alertness < m_totalMinAlertnessActionPercent)
		{
			m_alertness = baseMinAlertnessActionPercent;
			
			m_entityBehaviour.CatNeedAutoFire(ENTITY_STATE.SLEEPY);
			m_sentAlertnessRequest = true;
		}
		
		// CanMate stays false until Update counts this timer down to zero.
		m_parentKittenCooldownTimer = parentKittenCooldown;
	}
	
	/// <summary>
	/// Loading runs instead of Init, so personality and totals come from the save and are not
	/// recomputed. The request flags and the passive list are left as they are.
	/// </summary>
	public void SetEntityStatsFromSave(EntityStatItem stats)
	{
		m_baseAggressiveStat = stats.aggressiveStat;
		m_baseLoverStat = stats.loverStat;
		m_baseGreedyStat = stats.greedyStat;
		m_baseLazyStat = stats.lazyStat;
		
		m_totalAggresiveStat = stats.totalAggressiveStat;
		m_totalGreedyStat = stats.totalGreedyStat;
		m_totalLazyStat = stats.totalLazyStat;
		m_totalLoverStat = stats.totalLoverStat;
		
		m_personality = stats.personality;
		m_catTexture = (CAT_TEXTURE)stats.texture;
		// Enemies keep the prefab's material, and other cats take the material pool entry at the
		// saved texture index.
		if(! isEnemy)
		{
			m_skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
			m_skinnedMeshRenderer.renderer.material = EntityController.Get().catMaterialPool[(int)m_catTexture];
		}
		m_catImage = (CAT_PORTRAIT)stats.image;
		m_catName = stats.name;
		if(m_catName != null)
		{
			// The name is split on a space into a first name and a surname, which CheckName and
			// kitten naming read.
			string[] names = m_catName.Split(' ');
			m_catFirstName = names[0];
			m_catSurname = names[1];
		}
		
		// This is set here because InitBase, which normally sets it, is not run on load.
		m_entityBehaviour = GetComponent<EntityBehaviour>();
		m_entityBehaviour.currentEntityAction = stats.action;
		
		m_fullness = stats.fullness;
		m_alertness = stats.alertness;
		
		m_happiness = stats.happiness;
		m_lifeEvents = new List<CAT_LIFE_EVENTS>(stats.lifeEvents);
		
		m_totalMinAlertnessActionPercent = stats.totalMinAlertnessActionPercent;
		m_totalMaxAlertnessDonePercent = stats.totalMaxAlertnessDonePercent;
		
		m_totalMinFullnessActionPercent = stats.totalMinFullnessActionPercent;
		m_totalMaxFullnessDonePercent = stats.totalMaxFullnessDonePercent;
		
		m_kittenGrowthCooldown = stats.kittenGrowthTimer;
		
		m_isAlive = true;
	}
	
	public void Init(bool isEnemyCat = false, bool isEnemy = false)
	{
		
		// Enemies get no name or material, and only aggressive and lover are rolled (1 to 19).
		// Greedy and lazy keep whatever values they already hold.
		if (! isEnemy)
		{
			
			m_catName = CatNames.NewName();
			uniqueName = false;
			CheckName(false, null, null);
			SetMaterial();
			
			m_baseAggressiveStat = Random.Range(1, 100);
			m_baseLoverStat   = Random.Range(1, 100);
			m_baseGreedyStat  = Random.Range(1, 100);
			m_baseLazyStat    = Random.Range(1, 100);
		}
		else
		{
			m_baseAggressiveStat = Random.Range(1, 20);
			m_baseLoverStat = Random.Range(1, 20);
		}
		
		m_totalMaxAlertnessDonePercent = baseMaxAlertnessDonePercent;
		m_totalMinAlertnessActionPercent = baseMinAlertnessActionPercent;
		
		m_totalMaxFullnessDonePercent = baseMaxFullnessDonePercent;
		m_totalMinFullnessActionPercent = baseMinFullnessActionPercent;
		
		// A cat taken back from the pool keeps what its leaving set: its tag and kitten scale start
		// again as the prefab has them.
		gameObject.tag = "Selectable";
		if (isKitten)
		{
			isKitten = false;
			gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			model.transform.localPosition = new Vector3(0.0f, -0.18f, 0.0f);
		}
		
		// An enemy flag overrides the Selectable tag just set.
		if (isEnemyCat)
		{
			this.isEnemyCat = true;

			gameObject.tag = "Enemy";
		}
		if (isEnemy)
		{
			this.isEnemy = true;
			
			gameObject.tag = "Enemy";
		}
		
		InitBase(isEnemyCat, isEnemy);
	}
	
	/// <summary>
	/// Returns true only when a kitten is produced; otherwise InitBase is not called for this
	/// object.
	/// </summary>
	public bool Init(GameObject parent1, GameObject parent2)
	{
		bool success = false;
		
		EntityStats p1Stats = parent1.GetComponent<EntityStats>();
		EntityStats p2Stats = parent2.GetComponent<EntityStats>();
		
		if (p1Stats != null && p2Stats != null)
		{
			EntityStatItem p1CatStatItem = p1Stats.GetEntityStats();
			EntityStatItem p2CatStatItem = p2Stats.GetEntityStats();
			
			if(p1CatStatItem != null && p2CatStatItem != null)
			{
				// The spawn chance is the parents' average lover stat read as a percent. For lover
				// stats 60 and 40 the chance is 50, so rolls from 1 to 50 out of 1 to 99 succeed,
				// and both parents must also be able to mate.
				float spawnChance = (p1CatStatItem.loverStat + p2CatStatItem.loverStat) / 2.0f;
				
				//For now work on 50/50 chance, so if higher then let's kitten
				if(Random.Range(1, 100) <= spawnChance && p1Stats.CanMate() && p2Stats.CanMate())
				{
					Debug.Log("kitten has met spawn chance");
					// The kitten's name is drawn from both parents' surnames, then checked against
					// other cats.
					m_catName = CatNames.NewName(p1Stats.m_catSurname, p2Stats.m_catSurname);
					uniqueName = false;
					CheckName(true, p1Stats.m_catSurname, p2Stats.m_catSurname);
					SetMaterial(parent1, parent2);
					isKitten = true;
					
					gameObject.tag = "Cat";
					gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
					model.transform.localPosition = new Vector3(0.0f, -0.45f, 0.0f);
					m_kittenGrowthCooldown = kittenGrowthCooldown;
					
					m_totalMaxAlertnessDonePercent = baseMaxAlertnessDonePercent;
					m_totalMinAlertnessActionPercent = baseMinAlertnessActionPercent;
					
					m_totalMaxFullnessDonePercent = baseMaxFullnessDonePercent;
					m_totalMinFullnessActionPercent = baseMinFullnessActionPercent;
					
					// Each base stat is the average of the parents' base stats before life events
					// shift it.
					m_baseAggressiveStat = (p1CatStatItem.aggressiveStat + p2CatStatItem.aggressiveStat) / 2.0f;
					m_baseLoverStat = (p1CatStatItem.loverStat + p2CatStatItem.loverStat) / 2.0f;
					m_baseGreedyStat = (p1CatStatItem.greedyStat + p2CatStatItem.greedyStat) / 2.0f;
					m_baseLazyStat = (p1CatStatItem.lazyStat + p2CatStatItem.lazyStat) / 2.0f;
					
					// The parents' life events are pooled; with 4 and 3 events there are 7
					// candidates.
					List<CAT_LIFE_EVENTS> lifeEvents = new List<CAT_LIFE_EVENTS>();
					foreach (CAT_LIFE_EVENTS lifeEvent in p1CatStatItem.lifeEvents)
					{
						lifeEvents.Add(lifeEvent);
					}
					foreach (CAT_LIFE_EVENTS lifeEvent in p2CatStatItem.lifeEvents)
					{
						lifeEvents.Add(lifeEvent);
					}

					//Apply up to 5 unique life event changes
					if(lifeEvents.Count > 5)
					{
						// With more than five pooled events, the five positions returned by
						// RandomUtility.GenerateUnique for the range 0 to Count choose which ones
						// apply.
						int[] lifeEventPos = RandomUtility.GenerateUnique(5, 0, lifeEvents.Count);
						foreach(int pos in lifeEventPos)
						{
							CAT_LIFE_EVENTS currentLifeEvent = lifeEvents[pos];
							//Much better if we had dictionaries for lookups here :(
							ApplyLifeEventModifiers(currentLifeEvent);
						}
					}
					else
					{
						// With five or fewer events each of them applies its entry of the modifier
						// table.
						foreach(CAT_LIFE_EVENTS currentLifeEvent in lifeEvents)
						{
							ApplyLifeEventModifiers(currentLifeEvent);
						}
					}

					//Limit the min / max total stats.  Namely needed min/max need percentages
					if(m_baseAggressiveStat > MAX_STAT_VALUE)
					{
						m_baseAggressiveStat = MAX_STAT_VALUE;
					}
					if(m_baseAggressiveStat < 0.0f)
					{
						m_baseAggressiveStat = 0.0f;
					}
					
					if(m_baseGreedyStat > MAX_STAT_VALUE)
					{
						m_baseGreedyStat = MAX_STAT_VALUE;
					}
					if(m_baseGreedyStat < 0.0f)
					{
						m_baseGreedyStat = 0.0f;
					}
					
					if(m_baseLazyStat > MAX_STAT_VALUE)
					{
						m_baseLazyStat = MAX_STAT_VALUE;
					}
					if(m_baseLazyStat < 0.0f)
					{
						m_baseLazyStat = 0.0f;
					}
					
					if(m_baseLoverStat > MAX_STAT_VALUE)
					{
						m_baseLoverStat = MAX_STAT_VALUE;
					}
					if(m_baseLoverStat < 0.0f)
					{
						m_baseLoverStat = 0.0f;
					}
					
					// The need percentages get the same 0 to 100 clamp, so a heavy life event
					// modifier cannot push a threshold out of range.
					if(m_totalMaxAlertnessDonePercent > MAX_STAT_VALUE)
					{
						m_totalMaxAlertnessDonePercent = MAX_STAT_VALUE;
					}
					if(m_totalMaxAlertnessDonePercent < 0.0f)
					{
						m_totalMaxAlertnessDonePercent = 0.0f;
					}
					
					if(m_totalMinAlertnessActionPercent > MAX_STAT_VALUE)
					{
						m_totalMinAlertnessActionPercent = MAX_STAT_VALUE;
					}
					if(m_totalMinAlertnessActionPercent < 0.0f)
					{
						m_totalMinAlertnessActionPercent = 0.0f;
					}

					
					if(m_totalMaxFullnessDonePercent > MAX_STAT_VALUE)
					{
						m_totalMaxFullnessDonePercent = MAX_STAT_VALUE;
					}
					if(m_totalMaxFullnessDonePercent < 0.0f)
					{
						m_totalMaxFullnessDonePercent = 0.0f;
					}
					
					if(m_totalMinFullnessActionPercent > MAX_STAT_VALUE)
					{
						m_totalMinFullnessActionPercent = MAX_STAT_VALUE;
					}
					if(m_totalMinFullnessActionPercent < 0.0f)
					{
						m_totalMinFullnessActionPercent = 0.0f;
					}
					
					// InitBase clears m_lifeEvents, so the kitten starts with no events of its
					// own. The parents' events only shaped its stats, and its needs start full.
					InitBase();
					success = true;
				}
				
				// Both parents pay the need cost and start their mating cooldown whether or not
				// the roll succeeded.
				p1Stats.SetParentCatKittenSpawnModifiers();
				p2Stats.SetParentCatKittenSpawnModifiers();
			}
			else
			{
				Debug.LogError("Error with CatStatItem");
			}
		}
		else
		{
			Debug.LogError("Error with Parent CatStats");
		}
		
		return success;
	}

	/// <summary>
	/// Adds the modifier table's entry for one life event to the base stats and need percentages.
	/// </summary>
	void ApplyLifeEventModifiers(CAT_LIFE_EVENTS currentLifeEvent)
	{
		foreach(CatLifeEventItem catLifeEventValue in m_catLifeEventValues)
		{
			if(catLifeEventValue.catLifeEvent == currentLifeEvent)
			{
				m_baseAggressiveStat += catLifeEventValue.aggressiveStatMod;
				m_baseGreedyStat += catLifeEventValue.greedyStatMod;
				m_baseLazyStat += catLifeEventValue.lazyStatMod;
				m_baseLoverStat += catLifeEventValue.loverStatMod;
				
				m_totalMaxAlertnessDonePercent += catLifeEventValue.tirenessMaxPercentMod;
				m_totalMinAlertnessActionPercent += catLifeEventValue.tirednessMinPercentMod;
				
				m_totalMaxFullnessDonePercent += catLifeEventValue.fullnessMaxPercentMod;
				m_totalMinFullnessActionPercent += catLifeEventValue.fullnessMinPercentMod;
			}
		}
	}
	
	/// <summary>
	/// Shared final step for new spawns: it resets behaviour to wander, picks the personality,
	/// clears the request flags, fills the needs, marks the cat alive and computes happiness and
	/// totals.
	/// </summary>
	void InitBase(bool isEnemyCat = false, bool isEnemy = false)
	{
		//Get a link to the entity behaviour
		m_entityBehaviour = GetComponent<EntityBehaviour>();
		// A pooled cat left DEAD at the exit, perhaps as an enemy: it starts again with this spawn's
		// flags and none of the life events of the cat that left, wandering, and its AI plans a new
		// path.
		this.isEnemyCat = isEnemyCat;
		this.isEnemy = isEnemy;
		m_lifeEvents.Clear();
		m_entityBehaviour.entityStatActions.Clear();
		m_entityBehaviour.CatUserAction(ENTITY_STATE.WANDER);

		//Set the cat's personality depeneding on highest stat
		if(m_baseAggressiveStat >= m_baseLoverStat && m_baseAggressiveStat >= m_baseGreedyStat && m_baseAggressiveStat >= m_baseLazyStat)
		{
			m_personality = PERSONALITY.AGGRESSIVE;
		}
		else if(m_baseLoverStat >= m_baseGreedyStat && m_baseLoverStat >= m_baseLazyStat)
		{
			m_personality = PERSONALITY.DEFENSIVE;
		}
		else if (m_baseGreedyStat >= m_baseLazyStat)
		{
			m_personality = PERSONALITY.GREEDY;
		}
		else
		{
			m_personality = PERSONALITY.LAZY;
		}
		
		m_sentFullnessRequest = false;
		m_sentAlertnessRequest = false;
		m_autoRequestFired = false;
		
		m_isAlive = true;
		// The first need tick comes one full period after spawning.
		m_nextTickTime = Time.time + timePerTick;
		
		m_fullness = MAX_NEEDS_VALUE;		
		
		if(isEnemyCat == true)
		{
			// Alertness also serves as health in ResolveCombat: enemy cats start at 25 to 99,
			// other enemies at 25 to 49.
			m_alertness = Random.Range(25, 100);
		}
		else if(isEnemy == true)
		{
			m_alertness = Random.Range(25, 50);
		}
		else
		{
			m_alertness = MAX_NEEDS_VALUE;
		}
		
		// CalcHappiness reads the current action, so m_entityBehaviour must already be set above.
		CalcHappiness();
		// Totals are computed last, from the final base stats and the current passive list.
		CalcTotalStats();
	}	
	
	public void AddPassives(List<BuildingStatItems> passiveList)
	{
		// Passive changes are ignored while the cat is not alive. Remove takes out one matching
		// entry per item, so a list added twice must be removed twice.
		if(m_isAlive)
		{
			foreach(BuildingStatItems itemPassive in passiveList)
			{
				m_passiveList.Add(itemPassive);
			}
		
			CalcTotalStats();
		}
	}
	
	public void RemovePassives(List<BuildingStatItems> passiveList)
	{
		if(m_isAlive)
		{
			foreach(BuildingStatItems itemPassive in passiveList)
			{
				m_passiveList.Remove(itemPassive);
			}
			
			CalcTotalStats();
		}
	}
	
	void CalcTotalStats()
	{
		//Set default to base
		m_totalAggresiveStat = m_baseAggressiveStat;
		m_totalGreedyStat = m_baseGreedyStat;
		m_totalLazyStat =  m_baseLazyStat;
		m_totalLoverStat = m_baseLoverStat;
		
		// Passives apply in list order and each addition is capped. A base of 90 plus 20 gives
		// 100, and a further 5 leaves it at 100.
		foreach(BuildingStatItems itemPassive in m_passiveList)
		{
			switch(itemPassive.passiveType)
			{
				case BuildingPassive.AGGRESSIVE:
					m_totalAggresiveStat += itemPassive.passiveModifier;
					if(m_totalAggresiveStat > MAX_STAT_VALUE)
					{
						m_totalAggresiveStat = MAX_STAT_VALUE;
					}
					break;
				case BuildingPassive.DEFENSIVE:
					m_totalLoverStat += itemPassive.passiveModifier;
					if(m_totalLoverStat > MAX_STAT_VALUE)
					{
						m_totalLoverStat = MAX_STAT_VALUE;
					}
					break;
				case BuildingPassive.GREEDY:
					m_totalGreedyStat += itemPassive.passiveModifier;
					if(m_totalGreedyStat > MAX_STAT_VALUE)
					{
						m_totalGreedyStat = MAX_STAT_VALUE;
					}
					break;
				case BuildingPassive.LAZY:
					m_totalLazyStat += itemPassive.passiveModifier;
					if(m_totalLazyStat > MAX_STAT_VALUE)
					{
						m_totalLazyStat = MAX_STAT_VALUE;
					}
					break;
			}
		}
	}
	
	void CalcHappiness()
	{
		// Happiness is 75% of the average need plus 25% of a stat, and that stat counts only while
		// the current action matches the personality. For alertness 80 and fullness 60 the average
		// is 70: a greedy cat eating with greedy 40 gets 52.5 + 10 = 62.5, otherwise 52.5.
		float totalAverage = (m_alertness + m_fullness) / 2;
		float personalityAverage = 0.0f;
		
		//Handle the cat's life stats (fullness / tiredness / mating
		switch(m_entityBehaviour.currentEntityAction)
		{
		case ENTITY_STATE.HUNGRY:
		case ENTITY_STATE.EATING:
			if(m_personality == PERSONALITY.GREEDY)
			{
				personalityAverage = m_baseGreedyStat;
			}
			break;
		case ENTITY_STATE.LOVE:
		case ENTITY_STATE.MATING:
			if(m_personality == PERSONALITY.DEFENSIVE)
			{
				personalityAverage = m_baseLoverStat;
			}
			break;
		case ENTITY_STATE.SLEEPY:
		case ENTITY_STATE.SLEEPING:
			if(m_personality == PERSONALITY.LAZY)
			{
				personalityAverage = m_baseLazyStat;
			}
			break;
		case ENTITY_STATE.ANGRY:
		case ENTITY_STATE.FIGHTING:
			if(m_personality == PERSONALITY.AGGRESSIVE)
			{
				personalityAverage = m_baseAggressiveStat;
			}
			break;
		}
		
		m_happiness = (totalAverage * 0.75f) + (personalityAverage * 0.25f);
	}
	
	void ProcessNeeds()
	{
		// A need below its threshold fires only if it is lower than, or within 3 of, the other
		// need. With fullness 20 and alertness 40, both below threshold, hunger fires (20 < 43)
		// and sleep does not (40 is not below 23).
		float fullnessRange = 3.0f;
		bool fullnessHigherLess = baseFullnessLoss > baseAlertnessLoss;
		bool alertnessHigherLess = ! fullnessHigherLess;
		
		if (baseFullnessLoss == baseAlertnessLoss)
		{
			Debug.LogError("baseFullnessLoss and baseAlertnessLoss are the same, cannot determine safe priority.");
		}
		
		bool fullnessAndAlertnessSameLower = m_fullness == m_alertness && fullnessHigherLess;
		bool fullnessAndAlertnessSameGreater = m_fullness == m_alertness && alertnessHigherLess;
		
		if (m_fullness < (MAX_NEEDS_VALUE * (m_totalMinFullnessActionPercent / 100.0f)) && !m_sentFullnessRequest)
		{			
			if(m_fullness < (m_alertness + fullnessRange) || fullnessAndAlertnessSameLower)
			{
				Debug.Log("Autoing Hungry State");
				
				// If the cat is already eating, no request is sent and the flag stays clear, so
				// the check repeats next tick.
				if(m_entityBehaviour.currentEntityAction != ENTITY_STATE.EATING)
				{
					m_sentFullnessRequest = true;
					
					if (!m_autoRequestFired)
					{
						m_autoRequestFired = true;
						// AutoNeedTimer later clears both request flags, so a need that is still
						// unmet can be requested again.
						StartCoroutine(AutoNeedTimer());
					}
					
					m_entityBehaviour.CatNeedAutoFire(ENTITY_STATE.HUNGRY);
					AddLifeEvent(CAT_LIFE_EVENTS.LOW_FOOD);
				}
			}
		}
		
		if(m_alertness < (MAX_NEEDS_VALUE * (m_totalMinAlertnessActionPercent / 100.0f)) && !m_sentAlertnessRequest)
		{
			if(m_alertness < (m_fullness + fullnessRange) || fullnessAndAlertnessSameGreater)
			{
				Debug.Log("Autoing Sleep State");
				
				if(m_entityBehaviour.currentEntityAction != ENTITY_STATE.SLEEPING)
				{
					m_sentAlertnessRequest = true;
					
					if (!m_autoRequestFired)
					{
						m_autoRequestFired = true;
						StartCoroutine(AutoNeedTimer());
					}
					
					m_entityBehaviour.CatNeedAutoFire(ENTITY_STATE.SLEEPY);
					AddLifeEvent(CAT_LIFE_EVENTS.LOW_SLEEP);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Removes + calcs the new fullness
	/// </summary>
	void RemoveFullness()
	{
		// Loss per tick is the base loss plus the base greedy stat / 400. For a loss of 0.5 and
		// greedy 80 that is 0.7 per tick; gains use the total stat instead.
		m_fullness -= baseFullnessLoss + (m_baseGreedyStat / 400.0f);
		if(m_fullness <= 0.0f)
		{
			m_fullness = 0.0f;
			// Once a need reaches zero the cat leaves: clearing m_isAlive stops further ticks.
			m_isAlive = false;
			m_entityBehaviour.EntityDead();

            UINotifications.Get().AddNotification(NormalNotificationEnum.CAT_LEFT, new string[] { GetName(), "their fullness level was too low!" });
		}
	}
	
	/// <summary>
	/// Removes + calcs the new alertness
	/// </summary>
	void RemoveAlertness()
	{
		m_alertness -= baseAlertnessLoss + (m_baseLazyStat / 400.0f);
		if(m_alertness <= 0.0f)
		{
			m_alertness = 0.0f;
			m_isAlive = false;
			m_entityBehaviour.EntityDead();

            UINotifications.Get().AddNotification(NormalNotificationEnum.CAT_LEFT, new string[] { GetName(), "their energy level was too low!" });
		}
	}
	
	/// <summary>
	/// Adds + calcs the new fullness
	/// </summary>
	void AddFullness()
	{
		m_fullness += baseFullnessGain + (m_totalGreedyStat / 400.0f);
		
		// The request ends at the max done percent. At 90, CatReachedNeedCapValue fires when
		// fullness reaches 90, while eating can go on toward the cap.
		if(m_fullness >= (MAX_NEEDS_VALUE * (m_totalMaxFullnessDonePercent / 100.0f)) && m_sentFullnessRequest)
		{
			m_sentFullnessRequest = false;
			m_entityBehaviour.CatReachedNeedCapValue(ENTITY_STATE.HUNGRY);
		}
		
		// This branch runs only when a tick pushes fullness past the cap, not when it lands
		// exactly on it.
		if(m_fullness > MAX_NEEDS_VALUE)
		{
			m_entityBehaviour.CatReachedMaxNeedValue(ENTITY_STATE.HUNGRY);
			
			m_fullness = MAX_NEEDS_VALUE;
			
			//Only give "full event" / score appropriately
			if(! m_recentlyFullFullness)
			{
				AddLifeEvent(CAT_LIFE_EVENTS.PLENTIFUL_FOOD);
				ScoreManager.UpdateScore(ScoringEvents.PLENTIFUL_FOOD);
				m_recentlyFullFullness = true;
				
				StartCoroutine(RecentlyFullCooldown());
			}
		}
	}
	
	void AddAlertness()
	{
		m_alertness += baseAlertnessGain + (m_totalLazyStat / 400.0f);
		
		if(m_alertness >= (MAX_NEEDS_VALUE * (m_totalMaxAlertnessDonePercent / 100.0f)) && m_sentAlertnessRequest)
		{
			m_sentAlertnessRequest = false;
			m_entityBehaviour.CatReachedNeedCapValue(ENTITY_STATE.SLEEPY);
		}
		
		if(m_alertness > MAX_NEEDS_VALUE)
		{
			m_entityBehaviour.CatReachedMaxNeedValue(ENTITY_STATE.SLEEPY);
			
			m_alertness = MAX_NEEDS_VALUE;
			
			//Only give "full event" / score appropriately
			if(! m_recentlyFullAlertness)
			{
				AddLifeEvent(CAT_LIFE_EVENTS.PLENTIFUL_SLEEP);
				ScoreManager.UpdateScore(ScoringEvents.PLENTIFUL_SLEEP);
				m_recentlyFullAlertness = true;
				
				StartCoroutine(RecentlyFullCooldown());
			}
		}
	}
	
	public void ResolveCombat(float damage)
	{
		// Damage comes straight off alertness. At zero an enemy cat yields while any other cat
		// dies, and the attack cooldown restarts on every call.
		m_alertness -= damage;
		
		if(m_alertness <= 0.0f)
		{
			m_alertness = 0.0f;
			if(isEnemyCat == true)
			{
				m_entityBehaviour.CatYield();
			}
			else
			{
				m_entityBehaviour.EntityDead();
			}
		}
		
		m_enemyAttackCooldownTimer = enemyAttackCooldown;
	}
	
	public void MakeAlly()
	{
		// Only enemy cats convert. Alertness is set to 50 and fullness raised to at least 50, so
		// the first ticks cannot drain either need to zero.
		if(isEnemyCat)
		{
			isEnemyCat = false;
			gameObject.tag = "Selectable";
			
			//Set to reasonable values that don't instant kill
			m_alertness = 50.0f;
			if(m_fullness < 50.0f)
			{
				m_fullness = 50.0f;
			}
			
			Messenger.Broadcast("CatsChanged");
		}
	}
	
	public void CheckName(bool kitten, string parent1Name, string parent2Name)
	{
		EntityController entityController = EntityController.Get();
		
		// A unique name is searched for only while there are fewer entities than first and second
		// name combinations.
		if(entityController.m_entities.Count < (CatNames.catFirstName.Count  * CatNames.catSecondName.Count))
		{
			while(uniqueName == false && m_catName != null)
			{
				string[] names = m_catName.Split(' ');
				m_catFirstName = names[0];
				m_catSurname = names[1];

				foreach(GameObject otherCatEntity in entityController.m_entities)
				{
					EntityStats entityStats = otherCatEntity.GetComponent<EntityStats>();
					
					// A clash with another cat's first name and surname draws a new name, from the
					// parents' surnames for a kitten.
					if (otherCatEntity != this.gameObject && m_catFirstName == entityStats.m_catFirstName && m_catSurname == entityStats.m_catSurname)
					{
						if(kitten)
						{
							m_catName = CatNames.NewName(parent1Name, parent2Name);
						}
						else
						{
							m_catName = CatNames.NewName();
						}
						uniqueName = false;
						
						Debug.Log("Name in use, generate new name");
						
						break;
					}
				}
				
				uniqueName = true;
			}
		}
	}
	
	void SetMaterial(GameObject parent1 = null, GameObject parent2 = null)
	{
		EntityController ec = EntityController.Get();
		
		if(m_skinnedMeshRenderer == null)
		{
			m_skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
		}

		//If both parents passed generate texture from parents
		if(parent1 != null && parent2 != null)
		{
			
			EntityStats parent1Stats = parent1.GetComponent<EntityStats>();
			EntityStats parent2Stats = parent2.GetComponent<EntityStats>();
			
			// The int form gives 0 or 1, so each parent's texture is equally likely.
			int rand = Random.Range(0, 2);
			
			//Activate first material
			if(rand == 0)
			{
				m_skinnedMeshRenderer.renderer.material = ec.catMaterialPool[(int)parent1Stats.m_catTexture];
				m_catTexture = parent1Stats.m_catTexture;
				
				Debug.Log("Kitten Material (Parent1) = " + (int)parent1Stats.m_catTexture);
			}
			else
			{
				m_skinnedMeshRenderer.renderer.material = ec.catMaterialPool[(int)parent2Stats.m_catTexture];
				m_catTexture = parent2Stats.m_catTexture;
				
				Debug.Log("Kitten Material  (Parent2) = " + (int)parent2Stats.m_catTexture);
			}
			
			// The portrait index follows the texture index.
			m_catImage = (CAT_PORTRAIT)m_catTexture;
		}
		else
		{
			//Pick random material
			// Set the texture to use depending on the build's version
			int catMaterialPoolLength = 0;
			// The lite version picks only from the first two materials, indexes 0 and 1.
			if (GameManager.Version.IsLiteVersion())
			{
				catMaterialPoolLength = 2;
			}
			else
			{
				catMaterialPoolLength = ec.catMaterialPool.Length;
			}
			int rand = Random.Range(0, catMaterialPoolLength);
			
			Debug.Log("Cat Material = " + rand);
			
			m_skinnedMeshRenderer.renderer.material = ec.catMaterialPool[rand];
			m_catTexture = (CAT_TEXTURE)rand;
			m_catImage = (CAT_PORTRAIT)rand;
		}
	}
	
	IEnumerator AutoNeedTimer()
	{
		// After 15 seconds both request flags are cleared, whichever need started the timer.
		if (m_autoRequestFired)
		{
			Debug.Log("Auto need fired");
			yield return new WaitForSeconds(15);
			m_sentFullnessRequest = false;
			m_sentAlertnessRequest = false;
			m_autoRequestFired = false;
			Debug.Log("Can search again");
		}
	}
	
	IEnumerator RecentlyFullCooldown()
	{
		// Each run checks both flags in turn. If it starts while both are set, fullness clears
		// after 20 seconds and alertness after 40.
		if(m_recentlyFullFullness)
		{
			yield return new WaitForSeconds(20);
			m_recentlyFullFullness = false;
			Debug.Log("Can get score for eating");
		}
		
		if(m_recentlyFullAlertness)
		{
			yield return new WaitForSeconds(20);
			
			m_recentlyFullAlertness = false;
			Debug.Log("Can get score for sleeping");
		}
	}
	
	public float ParentKittenCooldownTimer
	{
		// Values of zero or less are ignored, so this setter can start a cooldown but not cancel
		// one.
		set
		{
			if(value > 0.0f)
			{
				m_parentKittenCooldownTimer = value;
			}
		}
		get
		{
			return m_parentKittenCooldownTimer;
		}
	}
}
