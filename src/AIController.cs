/*
 * Moves one cat across the road-tile grid held in SaveFile.Instance.roadCoordinates and runs what
 * it does when it arrives. Each physics step it reacts to its ENTITY_STATE. When no path is held,
 * it picks a destination tile for that state, plans tile steps with an A* search, and turns them
 * into offset waypoints. It then steps toward the next waypoint and, on arrival, starts eating,
 * sleeping, mating, fighting or leaving. The stateChange flag is the shared request to drop the
 * current plan and replan. The per-tile catsOntile counts are shared by every cat and go up and
 * down as cats take and release tiles. Task broadcasts received on the Messenger turn on one-shot
 * flags, so matching completion broadcasts go out once per controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Start gets EntityBehaviour and EntityStats from the same GameObject, and FixedUpdate needs them,
/// so every cat carrying this component must also carry both.
/// </summary>
public class AIController : MonoBehaviour {

	public bool debug = true;

	public  float					movementSpeed;
	public	GameObject				alliedCat;
	public	float					alliedSearchRange;
	public	float					enemySearchRange;
	public	bool					enemyCatFound;
	public	bool					isTargetted;
	public	int						enemyCatJoinThreshold;
	public	int						enemyCatJoinChance;
	public	bool					canAttack = true;
	public  GameObject				sceneRoot;
	public	RoadCoords				startNode;
	public	RoadCoords				targetNode;
	public	RoadCoords				currentNode;
	public	bool					stateChange;
	public	ParticleSystem			combatParticleSystem;
	public	ParticleSystem			loveParticleSystem;

	/// <summary>
	/// These are A* working lists. FindPath clears both before each search.
	/// </summary>
	public	List<RoadCoords>		openSet		 		 = new List<RoadCoords>();
	public	List<RoadCoords>		closedSet	 		 = new List<RoadCoords>();
	/// <summary>
	/// One buffer that FillAvailableCoordsList reuses. It is cleared and returned on every call, so
	/// a caller must finish reading it before the next call.
	/// </summary>
	public	List<RoadCoords>		availableCoords		 = new List<RoadCoords>();
	/// <summary>
	/// Holds the planned tiles in travel order once RetracePath has reversed it. SetWayPoints reads
	/// it to build wayPoints.
	/// </summary>
	public	List<RoadCoords>		path				 = new List<RoadCoords>();
	/// <summary>
	/// World x/z targets for MoveOnPath. Seek swaps in a new list each time it plans.
	/// </summary>
	public	List<Vector2>			wayPoints			 = new List<Vector2>();

	/// <summary>
	/// floatCoord is the transform's x and z. roadCoord is that position rounded onto the tile
	/// grid, and other cats read it to target this one.
	/// </summary>
	public	Vector2					floatCoord  = new Vector2();
	public	Vector2					roadCoord   = new Vector2();
	public	Vector2					wayPointSetter;

	/// <summary>
	/// False makes FixedUpdate plan a new path. Seek sets it to true, and the stateChange reset
	/// sets it back to false.
	/// </summary>
	private bool					m_hasPath;
	/// <summary>
	/// True only after WANDER has picked a destination. The stateChange reset also reads it to
	/// decide whether to release a tile slot.
	/// </summary>
	private bool					m_hasTarget;
	/// <summary>
	/// Index into SaveFile.Instance.roadCoordinates of the tile being sought. It goes back to 0 on
	/// every reset.
	/// </summary>
	private int						m_seekTarget;
	/// <summary>
	/// Index of the last waypoint reached. -1 means none, so MoveOnPath heads for wayPoints[0].
	/// With 3 waypoints it keeps moving while this is below 2.
	/// </summary>
	private int						m_wayPointTotal 	 = -1;
	/// <summary>
	/// These are set by SetMatingTimer and SetCombatTimer and reported together by
	/// CombatOrMatingStarted.
	/// </summary>
	private bool					m_catMatingTimerStart;
	private bool					m_catCombatTimerStart;
	/// <summary>
	/// The paired cat. FindTarget and the reset write both sides, so the two cats point at each
	/// other or at nothing.
	/// </summary>
	private GameObject				matingPartner;
	/// <summary>
	/// True once the cat has started its action on the destination tile. Other LOVE cats check it
	/// in FindTarget(1) to find a partner waiting on a mating tile.
	/// </summary>
	private bool					m_onActionTile;
	private Vector2					m_seekTargetVector	 = new Vector2();
	private GameObject				m_enemyCatTargetObj;
	private GameObject				m_playerCatTargetObj;
	private Vector2					m_enemyCatTarget	 = new Vector2();
	private Vector2					m_playerCatTarget	 = new Vector2();
	private Transform				m_transform;
	private EntityBehaviour			m_entityBehaviour;
	private EntityController		m_entityController;
	private EntityStats				m_entityStats;
	/// <summary>
	/// Each m_sendTask flag is turned on by a TaskE broadcast. Each m_sentTask flag makes sure the
	/// matching TaskC broadcast is sent only once.
	/// </summary>
	private bool					m_sendTaskMate;
	private bool					m_sentTaskMate;
	private bool					m_sendTaskFeed;
	private bool					m_sentTaskFeed;
	private bool					m_sendTaskSleep;
	private bool					m_sentTaskSleep;
	private bool					m_sendTaskFight;
	private bool					m_sentTaskFight;

	/// <summary>
	/// Listeners are added every time the component is enabled.
	/// </summary>
	void OnEnable(){
		Messenger.AddListener("TaskEMate", EnableTaskMate);
		Messenger.AddListener("TaskEFeed",EnableTaskFeed);
		Messenger.AddListener("TaskESleep",EnableTaskSleep);
		Messenger.AddListener("TaskEFight",EnableTaskFight);
	}
	
	/// <summary>
	/// A listener whose handler has fired was already removed by that handler, so only the ones
	/// still registered are removed here.
	/// </summary>
	void OnDisable() {

		if(!m_sendTaskMate){
			Messenger.RemoveListener("TaskEMate", EnableTaskMate);
		}
		if(!m_sendTaskFeed){
			Messenger.RemoveListener("TaskEFeed",EnableTaskFeed);
		}
		if(!m_sendTaskSleep){
			Messenger.RemoveListener("TaskESleep",EnableTaskSleep);
		}
		if(!m_sendTaskFight){
			Messenger.RemoveListener("TaskEFight",EnableTaskFight);
		}
	}

	/// <summary>
	/// One-shot handlers: each sets its flag and then unsubscribes itself.
	/// </summary>
	void EnableTaskMate() {
		m_sendTaskMate = true;
		Messenger.RemoveListener("TaskEMate", EnableTaskMate);
	}

	void EnableTaskFeed() {
		m_sendTaskFeed = true;
		Messenger.RemoveListener("TaskEFeed",EnableTaskFeed);
	}

	void EnableTaskSleep() {
		m_sendTaskSleep = true;
		Messenger.RemoveListener("TaskESleep",EnableTaskSleep);
	}

	void EnableTaskFight() {
		m_sendTaskFight = true;
		Messenger.RemoveListener("TaskEFight",EnableTaskFight);
	}

	void Start () {
		// m_transform has to be cached before CalculateRoadCoords, which reads it.
		m_transform = GetComponent<Transform>(); 
		sceneRoot = GameManager.s_MainSceneRoot;
		CalculateRoadCoords();
		wayPointSetter = roadCoord;
		m_entityBehaviour = GetComponent<EntityBehaviour>();
		m_entityStats = GetComponent<EntityStats>();
		m_entityController = EntityController.Get();
		// Enemy cats can always report the fight task, whatever broadcast they have received; the
		// handler also drops its listener, as OnDisable then leaves it.
		if(m_entityStats.isEnemyCat){
			EnableTaskFight();
		}
	}

	/// <summary>
	/// Keeps roadCoord current every frame, because other cats read it when they pick this one as a
	/// target.
	/// </summary>
	void Update () {
		CalculateRoadCoords();
	}

	/// <summary>
	/// Runs in a fixed order: enemy targeting, state overrides, the replan reset, planning when no
	/// path is held, and then movement.
	/// </summary>
	void FixedUpdate () {

		// Enemy cat failsafe
		if(m_entityStats.isEnemyCat && m_entityBehaviour.currentEntityAction == ENTITY_STATE.FIGHTING && m_enemyCatTargetObj == null){
			m_entityBehaviour.currentEntityAction = ENTITY_STATE.ANGRY;
		}

		// An enemy cat that may attack looks for wandering, non-kitten, non-enemy entities within
		// enemySearchRange. There is no break, so the last match in m_entities is the one kept.
		// Setting stateChange makes the reset below replan in this same step.
		if(m_entityStats.isEnemyCat && canAttack && !isTargetted && m_entityBehaviour.currentEntityAction != ENTITY_STATE.FIGHTING){
			foreach(GameObject entity in m_entityController.m_entities){
				EntityStats targetStats = entity.GetComponent<EntityStats>();
				EntityBehaviour targetBehaviour = entity.GetComponent<EntityBehaviour>();
				if(!targetStats.isEnemyCat && !targetStats.isEnemy && !targetStats.isKitten  && targetBehaviour.currentEntityAction == ENTITY_STATE.WANDER && Vector3.Distance(m_transform.position, entity.transform.position) < enemySearchRange){
					m_enemyCatTargetObj = entity;
					m_enemyCatTarget = entity.GetComponent<AIController>().roadCoord;
					m_entityBehaviour.currentEntityAction = ENTITY_STATE.ANGRY;
					stateChange = true;
				}
			}
		} else if(m_entityStats.isEnemyCat && !isTargetted && m_entityBehaviour.currentEntityAction != ENTITY_STATE.DEAD && m_entityBehaviour.currentEntityAction != ENTITY_STATE.FIGHTING){
			m_entityBehaviour.currentEntityAction = ENTITY_STATE.WANDER;
		}

		// isEnemy entities are always held in WANDER unless they are dead or fighting.
		if(m_entityStats.isEnemy && m_entityBehaviour.currentEntityAction != ENTITY_STATE.DEAD  && m_entityBehaviour.currentEntityAction != ENTITY_STATE.FIGHTING){
			m_entityBehaviour.currentEntityAction = ENTITY_STATE.WANDER;
		}

		// Re-planning releases the tile slot held for m_seekTarget; a wander (m_hasTarget) holds
		// none. The count is clamped at 0 because a cat can change state without ever having
		// taken a slot.
		if(stateChange) {
			
			if(m_entityController.potentialParents.Contains(gameObject)){
				m_entityController.potentialParents.Remove(gameObject);
			}
			
			// The released partner goes back into potentialParents and is put back into LOVE
			// through CatUserAction, so it searches again rather than waiting for this cat.
			if(matingPartner != null){
				m_entityController.potentialParents.Add(matingPartner);
				AIController matingPartnerController = matingPartner.GetComponent<AIController>();
				EntityBehaviour matingPartnerBehaviour = matingPartner.GetComponent<EntityBehaviour>();
				matingPartnerController.matingPartner = null;
				matingPartnerBehaviour.CatUserAction(ENTITY_STATE.LOVE);
				matingPartner = null;
			}
			// With -1 and no path, the planning block below runs in this same step and MoveOnPath
			// starts again from waypoint 0.
			m_wayPointTotal = -1;
			m_hasPath = false;
			if(!m_hasTarget){
				SaveFile.Instance.roadCoordinates[m_seekTarget].catsOntile--;
			}
			m_hasTarget = false;
			if(SaveFile.Instance.roadCoordinates[m_seekTarget].catsOntile < 0){
				SaveFile.Instance.roadCoordinates[m_seekTarget].catsOntile = 0;
			}
			m_seekTarget = 0;
			stateChange = false;
		}

		if(!m_hasPath) {
			switch(m_entityBehaviour.currentEntityAction){

				case ENTITY_STATE.WANDER:
					m_onActionTile = false;
					int wanderDestination = 0;
					while(!m_hasTarget) {
						// Random.Range with ints excludes the upper bound, so Count lets the last
						// road tile be chosen too. The loop spins until it finds an unlocked
						// safeSpawn tile.
						wanderDestination = Random.Range(0, SaveFile.Instance.roadCoordinates.Count);
						if(SaveFile.Instance.roadCoordinates[wanderDestination].unlocked && SaveFile.Instance.roadCoordinates[wanderDestination].safeSpawn) {
							m_hasTarget = true;
						}
					}
					// The loop above only stops once wanderDestination is a valid tile, so this
					// index is always an unlocked safeSpawn tile.
					m_seekTargetVector = SaveFile.Instance.roadCoordinates[wanderDestination].roadCoords;
					Seek(m_seekTargetVector);
					break;
			
				// A player cat searches again each time it plans. An enemy cat heads for the
				// coordinates it stored when its scan picked a target, and these are not refreshed
				// if the target moves.
				case ENTITY_STATE.ANGRY: //Player cats should attack any enemy cats, if enemy cat targets player cat it should attack it
					if(!m_entityStats.isEnemyCat){
						FindTarget(0);
						if(enemyCatFound){
							m_seekTargetVector = m_playerCatTarget;
							Seek(m_seekTargetVector);
						} else {
							// No enemy was found, so the cat asks for a replan as a wanderer on
							// the next step.
							m_entityBehaviour.currentEntityAction = ENTITY_STATE.WANDER;
							stateChange = true;
						}
					} else {
						m_seekTargetVector = m_enemyCatTarget;
						Seek(m_seekTargetVector);
					}
					break;
				// FindTarget(1) may set m_seekTarget to a partner's tile or to the nearest mating
				// tile. FindPath can still swap it for a nearer free mating tile.
				case ENTITY_STATE.LOVE:
					FindTarget(1);
					m_seekTargetVector = SaveFile.Instance.roadCoordinates[m_seekTarget].roadCoords;
					Seek(m_seekTargetVector);
					break;
						
				case ENTITY_STATE.HUNGRY:
					FindTarget(2);
					m_seekTargetVector = SaveFile.Instance.roadCoordinates[m_seekTarget].roadCoords;
					Seek(m_seekTargetVector);
					break;
						
				case ENTITY_STATE.SLEEPY:
					FindTarget(3);
					m_seekTargetVector = SaveFile.Instance.roadCoordinates[m_seekTarget].roadCoords;
					Seek(m_seekTargetVector);
					break;
				
				// The cat heads for the nearest exitPoint tile, and MoveOnPath removes it there.
				case ENTITY_STATE.DEAD:
					FindTarget(4);
					Debug.Log("Dead seek coords: " + SaveFile.Instance.roadCoordinates[m_seekTarget].roadCoords);
					m_seekTargetVector = SaveFile.Instance.roadCoordinates[m_seekTarget].roadCoords;
					Seek(m_seekTargetVector);
					break;
			}
		}
		// Runs every step, including steps where no new plan was made. With no waypoints, nothing
		// moves.
		MoveOnPath(wayPoints, m_entityBehaviour.currentEntityAction);
	}

	void CalculateRoadCoords() {
		// World z becomes grid y, because the road lies in the x/z plane.
		floatCoord.x = m_transform.position.x;
		floatCoord.y = m_transform.position.z;
		roadCoord = NormaliseCoords(floatCoord);
	}

	/// <summary>
	/// C# % keeps the sign of the dividend. Worked values: 2.3 gives 2, 2.7 gives 3, and -2.7 gives
	/// -3 through the floor branch. Exact halves go to Mathf.RoundToInt, which rounds half to even,
	/// so 2.5 gives 2 and 3.5 gives 4.
	/// </summary>
	Vector2	NormaliseCoords(Vector2 coord) {
		if(coord.x > 0 && coord.x % 1 < 0.5f || coord.x < 0 && coord.x % 1 < -0.5f) {
			coord.x = Mathf.FloorToInt(coord.x);
		} else {
			coord.x = Mathf.RoundToInt(coord.x);
		}
		
		if(coord.y > 0 && coord.y % 1 < 0.5f || coord.y < 0 && coord.y % 1 < -0.5f) {
			coord.y = Mathf.FloorToInt(coord.y);
		} else {
			coord.y = Mathf.RoundToInt(coord.y);
		}
		return coord;
	}

	/// <summary>
	/// Collects the unlocked tiles directly above, below, left and right of coord. Coordinates are
	/// compared with exact float equality, so only tiles on whole-number coordinates match. A
	/// Vector2 argument converts with z set to 0, and only x and y are compared.
	/// </summary>
	public List<RoadCoords> FillAvailableCoordsList(Vector3 coord) {
		availableCoords.Clear();
		foreach(RoadCoords roadTile in SaveFile.Instance.roadCoordinates) {
			if(roadTile.roadCoords.x == coord.x ){
				if(roadTile.roadCoords.y == coord.y + 1 && roadTile.unlocked){
					availableCoords.Add(roadTile);}
			}		
			if(roadTile.roadCoords.x == coord.x) {
				if(roadTile.roadCoords.y == coord.y -1 && roadTile.unlocked) {
					availableCoords.Add(roadTile);}
			}
			if(roadTile.roadCoords.x == coord.x -1) {
				if(roadTile.roadCoords.y == coord.y && roadTile.unlocked) {
					availableCoords.Add(roadTile);}
			}
			if(roadTile.roadCoords.x == coord.x + 1) {
				if(roadTile.roadCoords.y == coord.y && roadTile.unlocked) {
					availableCoords.Add(roadTile);}
			}
		}
		return availableCoords;
	}
	
	/// <summary>
	/// Both tiles are found by exact coordinate match. The target is matched against
	/// m_seekTargetVector, which every caller also passes as target. If no tile matches, startNode
	/// or targetNode keeps its value from the previous plan.
	/// </summary>
	void Seek(Vector2 target) {
		wayPoints = new List<Vector2>();
		path.Clear();
		foreach(RoadCoords roadTile in SaveFile.Instance.roadCoordinates) {
			if(roadTile.roadCoords == roadCoord) {
				startNode = roadTile;
			}
			if(roadTile.roadCoords == m_seekTargetVector) {
				targetNode = roadTile;
			}
		}
		FindPath(startNode, targetNode);
		SetWayPoints(path);
		// A start tile left over from a previous plan shows up here and forces a fresh replan on
		// the next step.
		if(startNode.roadCoords != this.roadCoord) {
			Debug.LogWarning("Incorrect starting tile!");
			stateChange = true;
		}
		m_hasPath = true;
	}
	
	// 0 - player cats, 1 - mating, 2 - food, 3 - sleep, 4 - exit
	void FindTarget(int type) {
		// A tile counts only if it is closer than 50 units. If no tile qualifies, m_seekTarget
		// stays 0, the first tile in the list.
		Vector2 myPos = new Vector2(m_transform.position.x, m_transform.position.z);
		float lowestDist = 50;
		m_seekTarget = 0;

		for (int roadCoordIndex = 0; roadCoordIndex < SaveFile.Instance.roadCoordinates.Count; roadCoordIndex++) {
			if (type == 0) {
				// For type 0 the entity scan is repeated for every tile index, with the same
				// result each time until something returns. An enemy out of range is skipped with
				// continue. Every other entity, including dead or fighting enemies, marks no
				// target found and asks for WANDER.
				foreach(GameObject entity in m_entityController.m_entities){
					EntityStats otherCatStats = entity.GetComponent<EntityStats>();
					EntityBehaviour entityBehaviour = entity.GetComponent<EntityBehaviour>();
					AIController otherCatController = entity.GetComponent<AIController>();
					if(otherCatStats.isEnemyCat || otherCatStats.isEnemy){
						if(entityBehaviour.currentEntityAction != ENTITY_STATE.DEAD && entityBehaviour.currentEntityAction != ENTITY_STATE.FIGHTING){
							if(Vector3.Distance(m_transform.position, entity.transform.position) < alliedSearchRange){
								m_playerCatTarget = entity.GetComponent<AIController>().roadCoord;
								// isTargetted makes the enemy skip its own target scan and its
								// WANDER fallback in FixedUpdate.
								otherCatController.isTargetted = true;
								m_playerCatTargetObj = entity;
								// Stores this cat in m_enemyCatTargetObj, so the enemy-cat
								// failsafe in FixedUpdate does not reset it to ANGRY.
								m_enemyCatTargetObj = this.gameObject;
								enemyCatFound = true;
								// Undoes the WANDER and re-plan that cats earlier in the scan set,
								// so the path planned now is kept.
								m_entityBehaviour.currentEntityAction = ENTITY_STATE.ANGRY;
								stateChange = false;
								return;
							}
							continue;
						}
					}
					enemyCatFound = false;
					m_entityBehaviour.currentEntityAction = ENTITY_STATE.WANDER;
					stateChange = true;
				}
				
			} else if (type == 1) { //mating
				// First this looks for another LOVE cat that has no partner yet, and joins it at
				// the tile that cat is already seeking.
				foreach (GameObject parent in m_entityController.potentialParents) {
					EntityBehaviour parentBehaviour = parent.GetComponent<EntityBehaviour>();
					AIController parentAIController = parent.GetComponent<AIController>();

					if(parent != this.gameObject && parentAIController.matingPartner == null && parentBehaviour.currentEntityAction == ENTITY_STATE.LOVE) {
						Debug.Log("found a searching cat");
						m_seekTarget = parentAIController.m_seekTarget;
						m_seekTargetVector = SaveFile.Instance.roadCoordinates[m_seekTarget].roadCoords;
						matingPartner = parent;
						parentAIController.matingPartner = this.gameObject;
						return;
					}
				}

				// Mating tiles that already have between 1 and catsAllowed cats may hold a cat in
				// MATING that is waiting with no partner. The cat pairs with it at that cat's own
				// m_seekTarget.
				if (SaveFile.Instance.roadCoordinates [roadCoordIndex].hasMating
				    && SaveFile.Instance.roadCoordinates [roadCoordIndex].unlocked) {
					if (SaveFile.Instance.roadCoordinates [roadCoordIndex].catsOntile >= 1
					    && SaveFile.Instance.roadCoordinates [roadCoordIndex].catsOntile <= SaveFile.Instance.roadCoordinates [roadCoordIndex].catsAllowed) {
						foreach(GameObject parent in m_entityController.potentialParents){
							EntityBehaviour parentBehaviour = parent.GetComponent<EntityBehaviour>();
							AIController partnerAIController = parent.GetComponent<AIController>();
							if(partnerAIController.m_onActionTile && partnerAIController.matingPartner == null && parentBehaviour.currentEntityAction == ENTITY_STATE.MATING){
								m_seekTarget = roadCoordIndex;
								matingPartner = parent;
								partnerAIController.matingPartner = this.gameObject;
								// Removing an item from potentialParents inside its own foreach
								// works here only because the method returns before the enumerator
								// moves on. List<T> enumeration throws once the list has changed.
								m_entityController.potentialParents.Remove(parent);
								m_seekTarget = partnerAIController.m_seekTarget;
								m_seekTargetVector = SaveFile.Instance.roadCoordinates[m_seekTarget].roadCoords;
								return;
							}
						}
					}

					// The Vector2 arguments convert to Vector3 with z set to 0, so this is a flat
					// grid distance. The cat also adds itself to potentialParents so that other
					// LOVE cats can find it in their first pass.
					float dist = Vector3.Distance (myPos,	                      SaveFile.Instance.roadCoordinates [roadCoordIndex].roadCoords);
					if (dist < lowestDist) {
						lowestDist = Vector3.Distance (myPos,	       SaveFile.Instance.roadCoordinates [roadCoordIndex].roadCoords);
						m_seekTarget = roadCoordIndex;
					}
					if(!m_entityController.potentialParents.Contains(this.gameObject)){
						m_entityController.potentialParents.Add(this.gameObject);
					}
				}
			} else if (type == 2) { // food
				// Only food tiles with a free slot are candidates. Of those, the nearest one
				// within 50 units wins.
				if (SaveFile.Instance.roadCoordinates [roadCoordIndex].hasFood
				    && SaveFile.Instance.roadCoordinates [roadCoordIndex].unlocked
				    && SaveFile.Instance.roadCoordinates [roadCoordIndex].catsOntile < SaveFile.Instance.roadCoordinates [roadCoordIndex].catsAllowed) {
					float dist = Vector3.Distance (myPos,         SaveFile.Instance.roadCoordinates [roadCoordIndex].roadCoords);
					if (dist < lowestDist) {
						lowestDist = Vector3.Distance (myPos,	     SaveFile.Instance.roadCoordinates [roadCoordIndex].roadCoords);
						m_seekTarget = roadCoordIndex;
					}  
				}
			} else if (type == 3) { // sleep
				if (SaveFile.Instance.roadCoordinates [roadCoordIndex].hasSleep
				    && SaveFile.Instance.roadCoordinates [roadCoordIndex].unlocked
				    && SaveFile.Instance.roadCoordinates [roadCoordIndex].catsOntile < SaveFile.Instance.roadCoordinates [roadCoordIndex].catsAllowed) {
					float dist = Vector3.Distance (myPos,	SaveFile.Instance.roadCoordinates [roadCoordIndex].roadCoords);
					if (dist < lowestDist) {
						lowestDist = Vector3.Distance (myPos,	      SaveFile.Instance.roadCoordinates [roadCoordIndex].roadCoords);
						m_seekTarget = roadCoordIndex;
					}
				}
			} else if (type == 4) { //exit
				// Exit tiles are chosen by distance alone, with no check on whether they are
				// unlocked or full.
				if (SaveFile.Instance.roadCoordinates [roadCoordIndex].exitPoint) {
					float dist = Vector3.Distance (myPos,	SaveFile.Instance.roadCoordinates [roadCoordIndex].roadCoords);
					if (dist < lowestDist) {
						lowestDist = Vector3.Distance (myPos,	      SaveFile.Instance.roadCoordinates [roadCoordIndex].roadCoords);
						m_seekTarget = roadCoordIndex;
					}
				}
			}
		}
	}

	/// <summary>
	/// A* over road tiles. gCost, hCost and parent are stored on the RoadCoords objects that all
	/// cats share, and each search overwrites them. Seek passes the startNode and targetNode fields
	/// themselves, so the goal test and RetracePath work on the same tiles as the parameters.
	/// </summary>
	void FindPath(RoadCoords startPos, RoadCoords targetPos) {
		
		closedSet.Clear();
		openSet.Clear();
		
		openSet.Add(startPos);
		
		while (openSet.Count > 0) {
			
			// A linear scan picks the open tile with the lowest fCost and breaks ties by the lower
			// hCost.
			currentNode = openSet[0];
			for(int nodeIndex = 1; nodeIndex < openSet.Count; nodeIndex++) {
				if(openSet[nodeIndex].fCost <   currentNode.fCost || openSet[nodeIndex].fCost == currentNode.fCost && openSet[nodeIndex].hCost < currentNode.hCost) {
					currentNode = openSet[nodeIndex];
				}
			}
			
			openSet.Remove(currentNode);
			closedSet.Add(currentNode);
			
			if (currentNode == targetNode) {
				RetracePath(startNode,targetNode);
				return;
			}

			// For a need state, the first suitable tile taken from the open set replaces the
			// chosen target and m_seekTarget. That makes the path end, and the slot be taken, at
			// a nearer free tile even if FindTarget picked another one.
			if (m_entityBehaviour.currentEntityAction == ENTITY_STATE.HUNGRY
			    && currentNode.hasFood
			    && currentNode.catsOntile < currentNode.catsAllowed) {
				targetNode = currentNode;
				m_seekTarget = SaveFile.Instance.roadCoordinates.IndexOf(currentNode);
				RetracePath(startNode, targetNode);
				return;
			}
			
			if(m_entityBehaviour.currentEntityAction == ENTITY_STATE.SLEEPY
			   && currentNode.hasSleep
			   && currentNode.catsOntile < currentNode.catsAllowed) {
				targetNode = currentNode;
				m_seekTarget = SaveFile.Instance.roadCoordinates.IndexOf(currentNode);
				RetracePath(startNode, targetNode);
				return;
			}
			
			if(m_entityBehaviour.currentEntityAction == ENTITY_STATE.LOVE
			   && currentNode.hasMating
			   && currentNode.catsOntile < currentNode.catsAllowed
			   && matingPartner == null) {
				targetNode = currentNode;
				m_seekTarget = SaveFile.Instance.roadCoordinates.IndexOf(currentNode);
				RetracePath(startNode, targetNode);
				return;
			}
			
			// Any exit tile ends the search. m_seekTarget is left at the index FindTarget(4)
			// chose.
			if(m_entityBehaviour.currentEntityAction == ENTITY_STATE.DEAD
			   && currentNode.exitPoint) {
				targetNode = currentNode;
				RetracePath(startNode, targetNode);
				return;
			}
			
			// Only the unlocked 4-neighbours are expanded. GetDistance charges 10 for each grid
			// step.
			foreach (RoadCoords neighbour in FillAvailableCoordsList(currentNode.roadCoords)) {
				if (closedSet.Contains(neighbour)) {
					continue;
				}
				int newCostToNode = currentNode.gCost + GetDistance(currentNode, neighbour);
				// If the open set runs out without reaching the target, path stays empty.
				// SetWayPoints then adds no waypoints, and the cat stays where it is until
				// something sets stateChange.
				if (newCostToNode < neighbour.gCost || !openSet.Contains(neighbour)) {
					neighbour.gCost = newCostToNode;
					neighbour.hCost = GetDistance(neighbour, targetNode);
					neighbour.parent = currentNode;
					if (!openSet.Contains(neighbour)){
						openSet.Add(neighbour);
					}
				}
			}
		}
	}

	//target is at end of list, list gets reversed later
	void RetracePath(RoadCoords startNode, RoadCoords targetNode) { 
		
		path.Clear();
		RoadCoords node = targetNode;
		
		if(node == startNode){
			path.Add(node);
		}
		while (node != startNode) {
			path.Add(node);
			node = node.parent;
			
		}
		if(node == startNode && m_entityBehaviour.currentEntityAction == ENTITY_STATE.WANDER && !path.Contains(node)){
			path.Add(node);
		}
		
		path.Reverse();
	}
	
	/// <summary>
	/// Both branches come to 10 times the larger axis difference. For example, (0,0) to (3,1) gives
	/// 30.
	/// </summary>
	int GetDistance(RoadCoords currNode, RoadCoords targetNode) { 
		
		int distX = (int)Mathf.Abs(currNode.roadCoords.x - targetNode.roadCoords.x);
		int distY = (int)Mathf.Abs(currNode.roadCoords.y - targetNode.roadCoords.y);
		
		if(distX > distY){
			return 10 * distY + 10 * (distX-distY);
		}return 10 * distX + 10 * (distY-distX);
	}
	
	//The path list is the Road Co-ordinate List which shows where the cat should go.
	//This list should be ordered, so it drops the cat at every stage of the path using the following ruleset.
	void SetWayPoints(List<RoadCoords> path) {
		Vector3 pos;
		pos = new Vector3();
		Vector2 prevPos = default (Vector3);
		Vector2 nextPos = default (Vector3);

		GameObject[] tempVisuals = GameObject.FindGameObjectsWithTag("VisualAid");
		foreach(GameObject tempVisual in tempVisuals) {
			Destroy(tempVisual);
		}

		for (int index = 0; index < path.Count; index++) {
			// Middle tiles look at both neighbours. The last tile uses itself as next. A one-tile
			// path uses its own tile as both previous and next.
			if(index >= 1 && index < path.Count -1) {
				prevPos = path[index-1].roadCoords;
				nextPos = path[index+1].roadCoords;
			} else if(index == path.Count - 1 && path.Count > 1) {
				prevPos = path[index-1].roadCoords;
				nextPos = path[index].roadCoords;
			} else if(path.Count == 1) {
				prevPos = path[index].roadCoords;
				nextPos = path[index].roadCoords;
			}

			// The offset depends on which way the cat entered the tile and which way it leaves.
			// Example: at tile (5,5), entered from x=4 and turning toward greater y, the waypoint
			// is (5.15, 0.03, 4.85).
			if(index > 0) {
				if(path[index].roadCoords.x > prevPos.x) {
					if(nextPos.y > path[index].roadCoords.y) {
						pos = new Vector3(path[index].roadCoords.x + 0.15f,0.03f,path[index].roadCoords.y - 0.15f);
					} else {
						pos = new Vector3(path[index].roadCoords.x - 0.15f,0.03f,path[index].roadCoords.y - 0.15f);
					}
				} else if (path[index].roadCoords.x < prevPos.x) {
					if(nextPos.y > path[index].roadCoords.y) {
						pos = new Vector3(path[index].roadCoords.x + 0.15f,0.03f,path[index].roadCoords.y + 0.15f);
					} else {
						pos = new Vector3(path[index].roadCoords.x - 0.15f,0.03f,path[index].roadCoords.y + 0.15f);
					}
				} else if (path[index].roadCoords.y < prevPos.y) {
					if(nextPos.x > path[index].roadCoords.x) {
						pos = new Vector3(path[index].roadCoords.x - 0.15f,0.03f,path[index].roadCoords.y - 0.15f);
					} else {
						pos = new Vector3(path[index].roadCoords.x - 0.15f,0.03f,path[index].roadCoords.y + 0.15f);
					}
				} else if (path[index].roadCoords.y > prevPos.y) {
					if(nextPos.x > path[index].roadCoords.x) {
						pos = new Vector3(path[index].roadCoords.x + 0.15f,0.03f,path[index].roadCoords.y - 0.15f);
					} else {
						pos = new Vector3(path[index].roadCoords.x + 0.15f,0.03f,path[index].roadCoords.y + 0.15f);
					}
				}
			}

			if(index == 0) {
				// Determine if there is any lateral offset.
				if(path.Count > 1) {
					if(path[index+1].roadCoords.x > path[index].roadCoords.x) {
						pos = new Vector3(path[index].roadCoords.x,0.03f,path[index].roadCoords.y - 0.15f);
					} else if (path[index+1].roadCoords.x < path[index].roadCoords.x) {
						pos = new Vector3(path[index].roadCoords.x,0.03f,path[index].roadCoords.y + 0.15f);
					}
					if(path[index+1].roadCoords.y > path[index].roadCoords.y) {
						pos = new Vector3(path[index].roadCoords.x + 0.15f,0.03f,path[index].roadCoords.y);
					} else if (path[index+1].roadCoords.y < path[index].roadCoords.y) {
						pos = new Vector3(path[index].roadCoords.x - 0.15f,0.03f,path[index].roadCoords.y);
					}
				} else {
					pos = new Vector3(path[index].roadCoords.x - 0.15f,0.03f,path[index].roadCoords.y);
				}
				
				if(debug == true) {
					GameObject visualAid = (GameObject)Instantiate(Resources.Load("VisualAid"), pos, Quaternion.identity);
					visualAid.renderer.material.color = Color.green;
					visualAid.transform.parent = sceneRoot.transform;
				}

				wayPoints.Add(new Vector2(pos.x,pos.z));
			}

			// A straight run adds no waypoint. Only a tile where the direction changes gets one,
			// using the pos computed above.
			if(index >= 1 && index < path.Count - 1) {

				if(path[index].roadCoords.x == path[index-1].roadCoords.x) {
					if(path[index].roadCoords.x != path[index+1].roadCoords.x) { //save the cat an unneccessary visit to the centre of the road.
						if(debug == true) {
							GameObject visualAid = (GameObject)Instantiate(Resources.Load("VisualAid"), pos, Quaternion.identity);
							visualAid.renderer.material.color = Color.blue;
							visualAid.transform.parent = sceneRoot.transform;
						}
						wayPoints.Add(new Vector2(pos.x,pos.z));
					}
				}

				if(path[index].roadCoords.y == path[index-1].roadCoords.y) {
					if(path[index].roadCoords.y != path[index+1].roadCoords.y) { //save the cat an unneccessary visit to the centre of the road.
						if(debug == true) {
							GameObject visualAid = (GameObject)Instantiate(Resources.Load("VisualAid"), pos, Quaternion.identity);
							visualAid.renderer.material.color = Color.yellow;
							visualAid.transform.parent = sceneRoot.transform;
						}
						wayPoints.Add(new Vector2(pos.x,pos.z));
					}
				}

			}
			
			// The last tile always adds a waypoint. On a one-tile path, index 0 is also the last,
			// so the same point is added twice.
			if(index == path.Count -1) {
				if(debug == true) {
					GameObject visualAid = (GameObject)Instantiate(Resources.Load("VisualAid"), pos, Quaternion.identity);
					visualAid.renderer.material.color = Color.red;
					visualAid.transform.parent = sceneRoot.transform;
				}
				wayPoints.Add(new Vector2(pos.x,pos.z));
			}
		}
	}

	/// <summary>
	/// The path parameter here is the waypoint list, not the path field. Called from FixedUpdate,
	/// Time.deltaTime gives the fixed step, so movementSpeed is in units per second.
	/// </summary>
	void MoveOnPath(List<Vector2> path, ENTITY_STATE state) {
		if(m_wayPointTotal < path.Count -1) {
			Vector3 moveToPos = new Vector3(path[m_wayPointTotal+1].x,0.3f,path[m_wayPointTotal+1].y);
			
			m_transform.position = Vector3.MoveTowards(m_transform.position, moveToPos, movementSpeed*Time.deltaTime);
			
			if(m_transform.position != moveToPos){
				Quaternion targetRotation = Quaternion.LookRotation(moveToPos - m_transform.position);
				// The look rotation is turned 270 degrees about y and then blended 10% per step
				// toward that.
				targetRotation *= Quaternion.Euler(new Vector3(0,270,0));
				m_transform.rotation = Quaternion.Lerp(m_transform.rotation , targetRotation, 0.1f);
			}
			
			// Unity's Vector3 == counts positions within a tiny tolerance as equal, and
			// MoveTowards lands exactly on the target once it is close enough.
			if(m_transform.position == moveToPos) {
				m_wayPointTotal++;
			}
			
			// The action runs once, when the final waypoint is reached. An ANGRY cat instead
			// starts its fight at whichever waypoint it reaches first.
			if((m_transform.position == moveToPos && m_wayPointTotal == path.Count -1) || m_transform.position == moveToPos && state == ENTITY_STATE.ANGRY){
				
				switch(state){
					
				case ENTITY_STATE.WANDER:
					stateChange = true;
					break;
				case ENTITY_STATE.ANGRY:
					
					// Both cats are set to FIGHTING, and the enemy replans to its own tile so it
					// stops. The coroutine runs on the enemy's controller, so that controller's
					// particles, flags and stats decide the clean-up at the end of CombatTimer.
					if(!m_entityStats.isEnemyCat){
						Debug.Log("checking");
						m_entityBehaviour.currentEntityAction = ENTITY_STATE.FIGHTING;
						// m_playerCatTargetObj is the targeted cat itself, so it holds however
						// m_entities changes between targeting and arrival.
						AIController enemyController = m_playerCatTargetObj.GetComponent<AIController>();
						enemyController.m_entityBehaviour.currentEntityAction = ENTITY_STATE.FIGHTING;
						enemyController.m_seekTargetVector = enemyController.roadCoord;
						enemyController.m_enemyCatTargetObj = gameObject;
						enemyController.Seek(enemyController.m_seekTargetVector);
						Debug.Log("Ally is attacking cat");
						GameObject ally = this.gameObject;
						GameObject target = m_playerCatTargetObj;
						enemyController.StartCoroutine(CombatTimer(ally,target));
					} else if(m_entityStats.isEnemyCat && !isTargetted){
						m_entityBehaviour.currentEntityAction = ENTITY_STATE.FIGHTING;
						AIController allyController = m_enemyCatTargetObj.GetComponent<AIController>();
						allyController.m_entityBehaviour.currentEntityAction = ENTITY_STATE.FIGHTING;
						allyController.m_seekTargetVector = allyController.roadCoord;
						allyController.Seek(allyController.m_seekTargetVector);
						Debug.Log("Enemy is attacking cat");
						GameObject ally = m_enemyCatTargetObj;
						GameObject target = this.gameObject;
						StartCoroutine(CombatTimer(ally,target));
					}
					
					break;
				case ENTITY_STATE.LOVE:
					// While the mating coroutine is running, arrival handling stops here.
					if(m_catMatingTimerStart) {
						return;
					}
					
					// The cat is on the sought tile, someone is already there, and it has a
					// partner. It starts the timer only if that partner is already MATING.
					if(this.roadCoord == SaveFile.Instance.roadCoordinates[m_seekTarget].roadCoords
					   && SaveFile.Instance.roadCoordinates[m_seekTarget].catsOntile >= 1
					   && matingPartner != null) {
						
						EntityStats stats = GetComponent<EntityStats>();
						EntityBehaviour matingPartnerBehaviour = matingPartner.GetComponent<EntityBehaviour>();
						if(matingPartnerBehaviour.currentEntityAction == ENTITY_STATE.MATING && stats.CanMate()){
							m_onActionTile = true;
							m_entityBehaviour.currentEntityAction = ENTITY_STATE.MATING;
							StartCoroutine(catMatingTimer());
						} else {
							m_entityController.potentialParents.Remove(gameObject);
							UINotifications.Get().AddNotification(NormalNotificationEnum.DOES_NOT_WANT_MATE, new string[] {stats.GetName()});

							m_entityBehaviour.currentEntityAction = ENTITY_STATE.WANDER;
							
							// This increment is cancelled out by the decrement in the stateChange
							// reset, because m_hasTarget is false outside wandering. The count
							// ends where it started.
							SaveFile.Instance.roadCoordinates[m_seekTarget].catsOntile++;
							stateChange = true;
						}
					} else {
						// The cat is the first to arrive. It takes a slot and waits in MATING
						// until a LOVE cat pairs with it in FindTarget(1).
						EntityStats stats = GetComponent<EntityStats>();
						if(stats.CanMate()){
							m_onActionTile = true;
							m_entityBehaviour.currentEntityAction = ENTITY_STATE.MATING;
							
							SaveFile.Instance.roadCoordinates[m_seekTarget].catsOntile++;
						} else {
							m_entityController.potentialParents.Remove(gameObject);
							UINotifications.Get().AddNotification(NormalNotificationEnum.DOES_NOT_WANT_MATE, new string[] {stats.GetName()});

							m_entityBehaviour.currentEntityAction = ENTITY_STATE.WANDER;
							
							SaveFile.Instance.roadCoordinates[m_seekTarget].catsOntile++;
							stateChange = true;
						}
					}
					break;
				case ENTITY_STATE.HUNGRY:
					// Capacity is checked again on arrival, because other cats may have filled the
					// tile while this one was walking.
					if(SaveFile.Instance.roadCoordinates[m_seekTarget].catsOntile < SaveFile.Instance.roadCoordinates[m_seekTarget].catsAllowed) {
						m_onActionTile = true;
						SaveFile.Instance.roadCoordinates[m_seekTarget].catsOntile++;
						m_entityBehaviour.currentEntityAction = ENTITY_STATE.EATING;
						if(m_sendTaskFeed && !m_sentTaskFeed){
							Messenger<string, bool>.Broadcast("TaskCFeed", "TaskCFeed", true);
							m_sentTaskFeed = true;
						}
					} else {
						// Counts up only so that the stateChange reset can count back down,
						// leaving the tile unchanged.
						SaveFile.Instance.roadCoordinates[m_seekTarget].catsOntile++;
						stateChange = true;
					}
					break;		
				case ENTITY_STATE.SLEEPY:
					if(SaveFile.Instance.roadCoordinates[m_seekTarget].catsOntile < SaveFile.Instance.roadCoordinates[m_seekTarget].catsAllowed) {
						m_onActionTile = true;
						SaveFile.Instance.roadCoordinates[m_seekTarget].catsOntile++;
						m_entityBehaviour.currentEntityAction = ENTITY_STATE.SLEEPING;
						if(m_sendTaskSleep && !m_sentTaskSleep){
							Messenger<string, bool>.Broadcast("TaskCSleep", "TaskCSleep", true);
							m_sentTaskSleep = true;
						}
					} else {
						SaveFile.Instance.roadCoordinates[m_seekTarget].catsOntile++;
						stateChange = true;
					}
					break;
				case ENTITY_STATE.DEAD:
					// Reaching an exit clears the camera target and removes the cat from the
					// entity controller.
					GameManager.s_CameraManager.SetCameraTarget(null, false);
					m_entityController.RemoveEntity(gameObject);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Turning the timer on also closes the radial menu and the cat window and clears the camera
	/// target. Both partners or both fighters call it.
	/// </summary>
	public void SetMatingTimer(bool set) {
		m_catMatingTimerStart = set;
		if(set) {
			Messenger.Broadcast("CloseRadialMenu");
			if(GameManager.s_UICatWindow.Open) {
				GameManager.s_UICatWindow.CloseCatWindow();
			}
			GameManager.s_CameraManager.SetCameraTarget(null, false);
		}
	}
	
	public void SetCombatTimer(bool set) {
		m_catCombatTimerStart = set;
		if(set) {
			Messenger.Broadcast("CloseRadialMenu");
			if(GameManager.s_UICatWindow.Open) {
				GameManager.s_UICatWindow.CloseCatWindow();
			}
			GameManager.s_CameraManager.SetCameraTarget(null, false);
		}
	}

	/// <summary>
	/// After 3 seconds it asks the entity controller to spawn a kitten from both parents, then
	/// unpairs the two cats and stops the effects.
	/// </summary>
	IEnumerator catMatingTimer() {
		AIController partnerAiController = matingPartner.GetComponent<AIController>();
		SetMatingTimer(true);
		partnerAiController.SetMatingTimer(true);
		loveParticleSystem.Play();
		
		yield return new WaitForSeconds(3.0F);
		
		bool kittenSpawned = m_entityController.SpawnEntity(ENTITY_SPAWN_TYPE.PARENT, null, matingPartner, gameObject);
		
		// Sets the count straight to 2, the two mating cats, instead of adjusting it.
		SaveFile.Instance.roadCoordinates[m_seekTarget].catsOntile = 2;
		if(kittenSpawned && m_sendTaskMate && !m_sentTaskMate){
		Messenger<string, bool>.Broadcast("TaskCMate", "TaskCMate", true);
			m_sentTaskMate = true;
		}
		partnerAiController.matingPartner = null;
		matingPartner = null;
		loveParticleSystem.Stop();
		SetMatingTimer(false);
		partnerAiController.SetMatingTimer(false);
	}

	/// <summary>
	/// After a 5-second pause, DamageStep runs both ways until the ally is dead or the enemy has
	/// yielded or died. The loop never yields, so the whole exchange resolves within one frame.
	/// </summary>
	IEnumerator CombatTimer(GameObject ally, GameObject enemy) {
		EntityBehaviour alliedCatBehaviour = ally.GetComponent<EntityBehaviour>();
		EntityStats alliedCatStats = ally.GetComponent<EntityStats>();
		EntityBehaviour enemyCatBehaviour = enemy.GetComponent<EntityBehaviour>();
		EntityStats enemyCatStats = enemy.GetComponent<EntityStats>();
		AIController enemyAIController = enemy.GetComponent<AIController>();

		SetCombatTimer(true);
		enemyAIController.SetCombatTimer(true);
		combatParticleSystem.Play();
		
		yield return new WaitForSeconds(5.0F);
		
		while(alliedCatBehaviour.currentEntityAction != ENTITY_STATE.DEAD &&
		      (enemyCatBehaviour.currentEntityAction != ENTITY_STATE.YIELDED &&
		 	 	enemyCatBehaviour.currentEntityAction != ENTITY_STATE.DEAD)) {
			
			CombatManager.DamageStep(alliedCatStats,enemyCatStats);
			
			// The enemy strikes back only if the ally's hit did not make it yield.
			if(enemyCatBehaviour.currentEntityAction != ENTITY_STATE.YIELDED) {
				CombatManager.DamageStep(enemyCatStats,alliedCatStats);
			}
		}

		// Uses the flags of the controller running the coroutine. Enemy cats turn on
		// m_sendTaskFight in Start.
		if(m_sendTaskFight && !m_sentTaskFight){
			Messenger<string, bool>.Broadcast("TaskCFight", "TaskCFight", true,MessengerMode.DONT_REQUIRE_LISTENER);
			m_sentTaskFight = true;
		}

		if(alliedCatBehaviour.currentEntityAction == ENTITY_STATE.DEAD){
			alliedCatStats.AddLifeEvent(CAT_LIFE_EVENTS.ATTACK_LOSS);
			enemyCatBehaviour.CatReachedMaxNeedValue(ENTITY_STATE.WANDER);
			ScoreManager.UpdateScore(ScoringEvents.CAT_COMBAT_LOSS, 1);
			Debug.Log("Combat ended, allied cat loss.");
			// A null name picks the rat wording for the notification.
			if(enemyCatStats.GetName() == null){
				UINotifications.Get().AddNotification(NormalNotificationEnum.LOSE_FIGHT_RAT, new string[] {alliedCatStats.GetName(),"A Rat"});
			} else {
				UINotifications.Get().AddNotification(NormalNotificationEnum.LOSE_FIGHT, new string[] {alliedCatStats.GetName(),enemyCatStats.GetName()});
			}
		} else {
			alliedCatStats.AddLifeEvent(CAT_LIFE_EVENTS.ATTACK_WIN);
			alliedCatBehaviour.CatReachedMaxNeedValue(ENTITY_STATE.WANDER);
			ScoreManager.UpdateScore(ScoringEvents.CAT_COMBAT_WIN, 1);

			Debug.Log("Combat ended, allied cat victory.");
			if(enemyCatStats.GetName() == null){
				Debug.Log("Fought a rat");
				UINotifications.Get().AddNotification(NormalNotificationEnum.WIN_FIGHT_RAT, new string[] {alliedCatStats.GetName(), "A Rat"});
			} else {
				Debug.Log("Fought an enemy cat");
				UINotifications.Get().AddNotification(NormalNotificationEnum.WIN_FIGHT, new string[] {alliedCatStats.GetName(), enemyCatStats.GetName()});
			}

			// A beaten enemy cat joins only if average happiness is above enemyCatJoinThreshold
			// and the roll succeeds. Otherwise it dies. A beaten non-cat enemy always dies.
			if (enemyCatStats.isEnemyCat) {
				if(m_entityController.GetAverageHappiness() > enemyCatJoinThreshold){
					// Random.Range(0, 100) returns 0 to 99, so the join probability is
					// enemyCatJoinChance/100. For example, a chance of 70 gives 70%.
					if (Random.Range (0, 100) < enemyCatJoinChance) {
						Debug.Log ("Bonus! Enemy cat has opted to join clan");
						UINotifications.Get ().AddNotification (NormalNotificationEnum.ENEMY_JOINS, new string[] {enemyCatStats.GetName (), alliedCatStats.GetName ()});
						enemyCatStats.MakeAlly ();
						ScoreManager.UpdateScore (ScoringEvents.CAT_JOINED, 1);
						enemyCatBehaviour.CatReachedMaxNeedValue(ENTITY_STATE.WANDER);
					} else {
						Debug.Log ("Enemy cat opted to leave.");
						enemyCatBehaviour.EntityDead ();
					}
				} else {
					Debug.Log("Global happiness is too low. Enemy cat is not interested");
					enemyCatBehaviour.EntityDead();
				}
			} else {
				enemyCatBehaviour.EntityDead();
			}
		}

		// The enemy side loses canAttack, so its scan in FixedUpdate no longer runs and the
		// fallback there keeps it wandering. Clearing isTargetted lets that fallback apply.
		if(m_entityStats.isEnemyCat){
			canAttack = false;
			isTargetted = false;

		} else {
			enemyAIController.canAttack = false;
			enemyAIController.isTargetted = false;
		}

		combatParticleSystem.Stop();
		SetCombatTimer(false);
		enemyAIController.SetCombatTimer(false);
	}

	/// <summary>
	/// Reports whether either the mating timer or the combat timer is running.
	/// </summary>
	public bool CombatOrMatingStarted() {
		return m_catMatingTimerStart || m_catCombatTimerStart;
	}
}
