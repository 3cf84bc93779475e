/*
 * Tests that drive cats through their AI over the U-shaped road CatCity builds, stepping 0.1 s
 * frames and checking states, tile slots, stats, notifications and score. xUnit creates the class
 * anew for each test, so the constructor resets the world and builds a fresh city every time. A
 * test places cats with CatCity.Load, or gives an order through CatUserAction. It then steps with
 * CatCity.Until, or with WalkUntil, which also asserts on every frame that the cat is standing on
 * a road cell. Messenger listeners record task completions so a test can check that a completion
 * fires exactly once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Cat AI: AIController paths over the road tiles of the save, needs met on food and sleep
/// tiles, mating, fights through CombatManager, and the walk out of the city (the U of CatCity).
/// </summary>
public class CatAITests
{
	/// <summary>
	/// Reads CatCity's static on each use, because Build assigns a new controller for every test.
	/// </summary>
	EntityController Entities { get { return CatCity.Entities; } }

	public CatAITests()
	{
		TestWorld.Reset();
		CatCity.Build();
	}

	static Vector2 Cell(GameObject cat)
	{
		// The AI's current road cell as (x, z), in the same form as the coordinates CatCity.Tile
		// takes.
		return cat.Of<AIController>().roadCoord;
	}

	/// <summary>Steps until the condition holds, checking the cat never leaves the road.</summary>
	static bool WalkUntil(GameObject cat, System.Func<bool> done)
	{
		// Runs Until's default of up to 600 frames.
		return CatCity.Until(() =>
		{
			Vector3 p = cat.transform.position;
			// Road cells sit on whole x,z values, so a cat within 0.55 of one on both axes counts
			// as on the road; a cat at (2.5, 4) between two cells still passes, while one beside
			// the road fails.
			Assert.Contains(SaveFile.Instance.roadCoordinates, r => Mathf.Abs(r.roadCoords.x - p.x) <= 0.55f && Mathf.Abs(r.roadCoords.y - p.z) <= 0.55f);
			return done();
		});
	}

	[Fact]
	public void AHungryCatWalksTheRoadToFoodEatsItsFillAndWandersOn()
	{
		List<string> done = new List<string>();
		// Records each completed task name; the test expects exactly one TaskCFeed once the cat
		// eats.
		Messenger<string, bool>.AddListener("TaskCFeed", (name, ok) => done.Add(name));
		// Fullness 35.2 sits just above the 35 threshold Load sets, so the cat turns hungry after
		// a little drain and walks from (0,3) round the U to the food at (4,0).
		GameObject cat = CatCity.Load(0f, 3f, 35.2f, 100f);
		Messenger.Broadcast("TaskEFeed");

		Assert.True(WalkUntil(cat, () => cat.State() == ENTITY_STATE.EATING));
		Assert.Equal(new Vector2(4f, 0f), Cell(cat));
		// The eating cat holds one of the two slots Road gives every tile.
		Assert.Equal(1, CatCity.Tile(4, 0).catsOntile);
		Assert.Equal(new[] { "TaskCFeed" }, done);

		Assert.True(WalkUntil(cat, () => cat.State() == ENTITY_STATE.WANDER));
		EntityStatItem s = cat.Of<EntityStats>().GetEntityStats();
		Assert.Equal(100f, s.fullness);
		// Both events are expected in this order: the low need first, then the meal's end.
		Assert.Equal(new[] { CAT_LIFE_EVENTS.LOW_FOOD, CAT_LIFE_EVENTS.PLENTIFUL_FOOD }, s.lifeEvents);
		Assert.Equal(1, ScoreManager.GetScore());
		// The condition never holds, so this just runs 20 frames (2 s) and discards the false
		// result, giving the cat time to leave the food tile.
		CatCity.Until(() => false, 20);
		Assert.Equal(0, CatCity.Tile(4, 0).catsOntile);
		Assert.NotEqual(new Vector2(4f, 0f), Cell(cat));
	}

	[Fact]
	public void ACatFedToItsCapOrItsFillGoesOnToTheNextQueuedNeed()
	{
		// At 34.8, under the 35 threshold, the near cat is hungry while already standing on the
		// food tile.
		GameObject near = CatCity.Load(4f, 0f, 34.8f);
		GameObject far = CatCity.Load(0f, 3f, 34.8f);
		// With this gain the test expects the near cat to stop eating and turn to SLEEPY while
		// fullness is still under 100.
		near.Of<EntityStats>().baseFullnessGain = 8f;
		// Queues SLEEPY after the current need; both cats must then fit on the sleep tile (1,4),
		// which allows two.
		near.Of<EntityBehaviour>().entityStatActions.Add(ENTITY_STATE.SLEEPY);
		far.Of<EntityBehaviour>().entityStatActions.Add(ENTITY_STATE.SLEEPY);

		Assert.True(CatCity.Until(() => near.State() == ENTITY_STATE.SLEEPY));
		Assert.True(near.Of<EntityStats>().GetEntityStats().fullness < 100f);
		Assert.True(WalkUntil(near, () => near.State() == ENTITY_STATE.SLEEPING));
		Assert.True(WalkUntil(far, () => far.State() == ENTITY_STATE.SLEEPING));
	}

	[Fact]
	public void AHungryCatStoppingAtANearerFoodTileTakesItsSlotThere()
	{
		// (1,4) lies on the way from (0,0) to (4,0), so the hungry cat's slot must be counted
		// there and none on the far food tile.
		CatCity.Tile(1, 4).hasFood = true;
		GameObject cat = CatCity.Load(0f, 0f);
		cat.Of<EntityBehaviour>().CatUserAction(ENTITY_STATE.HUNGRY);

		Assert.True(CatCity.Until(() => cat.State() == ENTITY_STATE.EATING));
		Assert.Equal(new[] { 1, 0 }, new[] { CatCity.Tile(1, 4).catsOntile, CatCity.Tile(4, 0).catsOntile });
	}

	[Fact]
	public void AWanderCanEndOnTheLastRoadTileAndHoldsNoSlot()
	{
		// Leaves only (4,1) and (4,0) as safe tiles; (4,0) is the last entry of Road's list, and
		// the test expects it to turn up among the wander targets.
		foreach (RoadCoords r in SaveFile.Instance.roadCoordinates) r.safeSpawn = r.roadCoords.x == 4 && r.roadCoords.y < 2;
		// A slot preset on the exit must stay untouched, since wandering neither takes nor
		// releases tile counts.
		CatCity.Tile(0, 0).catsOntile = 1;
		GameObject cat = CatCity.Load(4f, 1f);
		List<RoadCoords> goals = new List<RoadCoords>();
		// Records the target on every frame and returns false, so all 100 frames run.
		CatCity.Until(() => { goals.Add(cat.Of<AIController>().targetNode); return false; }, 100);

		Assert.Contains(CatCity.Tile(4, 0), goals);
		Assert.Equal(1, CatCity.Tile(0, 0).catsOntile);
	}

	[Fact]
	public void PathsRunOverUnlockedRoadTilesAndTheDebugFlagMarksEachNewPathsWaypoints()
	{
		GameObject cat = CatCity.Load(4f, 1f);
		AIController ai = cat.Of<AIController>();
		ai.debug = true;

		cat.Of<EntityBehaviour>().CatUserAction(ENTITY_STATE.SLEEPY);
		EngineHost.Step();
		// The path holds the cells after the start, up to and including the goal, in walking
		// order.
		Assert.Equal(new[] { "4,2", "4,3", "4,4", "3,4", "2,4", "1,4" }, ai.path.Select(r => r.roadCoords.x + "," + r.roadCoords.y));
		// With debug on, each waypoint gets one VISUAL_AID marker.
		Assert.Equal(ai.wayPoints.Count, GameObject.FindGameObjectsWithTag(Tags.VISUAL_AID).Length);

		// (0,4) joins the top row to the left column, so locking it cuts off the only route to the
		// exit at (0,0).
		CatCity.Tile(0, 4).unlocked = false;
		cat.Of<EntityBehaviour>().CatUserAction(ENTITY_STATE.DEAD);
		EngineHost.Step();
		// With no route, the path stays empty and the markers of the earlier path are gone.
		Assert.Empty(ai.path);
		Assert.Empty(GameObject.FindGameObjectsWithTag(Tags.VISUAL_AID));
	}

	[Fact]
	public void ASleepyCatPassesAFullSleepTileAndSleepsOnAFreeOneUntilRested()
	{
		// The sleep tile at (1,4) already holds its two allowed cats, so the free sleep tile at
		// (3,4) is the one expected.
		CatCity.Tile(1, 4).catsOntile = 2;
		CatCity.Tile(3, 4).hasSleep = true;
		// Alertness 30.3 sits just above the 30 threshold, so the cat soon turns sleepy.
		GameObject cat = CatCity.Load(0f, 3f, 100f, 30.3f);

		Assert.True(WalkUntil(cat, () => cat.State() == ENTITY_STATE.SLEEPING));
		Assert.Equal(new Vector2(3f, 4f), Cell(cat));
		Assert.True(WalkUntil(cat, () => cat.State() == ENTITY_STATE.WANDER));
		Assert.Equal(100f, cat.Of<EntityStats>().GetEntityStats().alertness);
		Assert.Contains(CAT_LIFE_EVENTS.PLENTIFUL_SLEEP, cat.Of<EntityStats>().GetEntityStats().lifeEvents);
	}

	[Fact]
	public void TwoCatsInLoveMeetOnTheMatingTileAndHaveAKitten()
	{
		List<string> done = new List<string>();
		Messenger<string, bool>.AddListener("TaskCMate", (name, ok) => done.Add(name));
		GameObject a = CatCity.Load(2f, 4f, lover: 100f);
		GameObject b = CatCity.Load(4f, 2f, lover: 100f);
		// Broadcast before the cats are sent, so the single TaskCMate must come from this mating.
		Messenger.Broadcast("TaskEMate");
		a.Of<EntityBehaviour>().CatUserAction(ENTITY_STATE.LOVE);
		b.Of<EntityBehaviour>().CatUserAction(ENTITY_STATE.LOVE);

		Assert.True(CatCity.Until(() => a.State() == ENTITY_STATE.MATING && b.State() == ENTITY_STATE.MATING));
		Assert.Equal(new Vector2(3f, 4f), Cell(a));
		Assert.Equal(new Vector2(3f, 4f), Cell(b));
		// The kitten is expected as the third entity within 40 frames (4 s) of both cats mating.
		Assert.True(CatCity.Until(() => Entities.m_entities.Count == 3, 40));
		Assert.True(Entities.m_entities[2].Of<EntityStats>().isKitten);
		Assert.Equal(new[] { "TaskCMate" }, done);
		Assert.Contains(NormalNotificationEnum.MATING_SUCCESSFUL, CatCity.Notices);

		Assert.True(CatCity.Until(() => a.State() == ENTITY_STATE.WANDER && b.State() == ENTITY_STATE.WANDER, 40));
		// Once the cats are back to wandering, the mating flag has been cleared.
		Assert.False(a.Of<AIController>().CombatOrMatingStarted());
	}

	[Fact]
	public void ACatStillRecoveringFromMatingRefusesAndWandersOff()
	{
		GameObject cat = CatCity.Load(2f, 4f, lover: 100f);
		// A running cooldown is enough to make the cat refuse, register no parent and return to
		// wandering.
		cat.Of<EntityStats>().ParentKittenCooldownTimer = 60f;
		cat.Of<EntityBehaviour>().CatUserAction(ENTITY_STATE.LOVE);

		Assert.True(CatCity.Until(() => CatCity.Notices.Contains(NormalNotificationEnum.DOES_NOT_WANT_MATE)));
		Assert.Equal(ENTITY_STATE.WANDER, cat.State());
		Assert.Empty(Entities.potentialParents);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AnAngryCatBeatsAnEnemyCatThatThenJoinsOrLeaves(bool joins)
	{
		GameObject ally = CatCity.Load(1f, 4f, aggressive: 100f, lover: 0f);
		// The enemy's zero search range keeps it from choosing its own target, so the ally is the
		// attacker.
		GameObject enemy = CatCity.Load(3f, 4f, 100f, 10f, aggressive: 0f, lover: 0f, enemyCat: true);
		enemy.Of<AIController>().enemySearchRange = 0f;
		// A chance of 100 or 0 makes each case of the theory certain.
		ally.Of<AIController>().enemyCatJoinChance = joins ? 100 : 0;
		ally.Of<EntityBehaviour>().CatUserAction(ENTITY_STATE.ANGRY);

		Assert.True(CatCity.Until(() => ally.State() == ENTITY_STATE.FIGHTING));
		Assert.True(ally.Of<AIController>().CombatOrMatingStarted());
		Assert.True(CatCity.Until(() => ally.State() == ENTITY_STATE.WANDER));

		Assert.Contains(CAT_LIFE_EVENTS.ATTACK_WIN, ally.Of<EntityStats>().GetEntityStats().lifeEvents);
		Assert.Equal(NormalNotificationEnum.WIN_FIGHT, CatCity.Notices[0]);
		// A win scores 1 point, and an enemy that joins adds 1 more.
		Assert.Equal(joins ? 2 : 1, ScoreManager.GetScore());
		// An enemy that joins becomes a selectable colony cat and wanders; one that leaves is
		// tagged "Cat" and goes into DEAD, the leaving state.
		Assert.Equal(joins ? "Selectable" : "Cat", enemy.tag);
		Assert.Equal(!joins, enemy.Of<EntityStats>().isEnemyCat);
		Assert.Equal(joins ? ENTITY_STATE.WANDER : ENTITY_STATE.DEAD, enemy.State());
	}

	[Fact]
	public void AnAngryCatKeepsItsPathAndFightsItsTargetAfterAnEarlierCatLeaves()
	{
		GameObject gone = CatCity.Load(0f, 1f);
		GameObject ally = CatCity.Load(1f, 4f, aggressive: 100f);
		GameObject enemy = CatCity.Load(3f, 4f, 100f, 10f, enemyCat: true);
		enemy.Of<AIController>().enemySearchRange = 0f;
		ally.Of<EntityBehaviour>().CatUserAction(ENTITY_STATE.ANGRY);
		// One frame plans the path before the other cat is removed.
		EngineHost.Step();
		List<Vector2> plan = ally.Of<AIController>().wayPoints;
		Entities.RemoveEntity(gone);
		EngineHost.Step();

		// Removing an unrelated entity must not rebuild the path: the list is expected to be the
		// very same instance.
		Assert.Same(plan, ally.Of<AIController>().wayPoints);
		Assert.True(CatCity.Until(() => enemy.State() == ENTITY_STATE.FIGHTING));
	}

	[Fact]
	public void AnEnemyCatAttacksAWanderingCatNearbyAndCanWin()
	{
		GameObject ally = CatCity.Load(2f, 4f, 100f, 40f, aggressive: 0f, lover: 0f);
		// The ally has 0 aggression and alertness 40, while the enemy has aggression 100; the
		// enemy starts the fight and is expected to win.
		GameObject enemy = CatCity.Load(4f, 4f, aggressive: 100f, lover: 100f, enemyCat: true);

		Assert.True(CatCity.Until(() => enemy.State() == ENTITY_STATE.FIGHTING));
		Assert.True(CatCity.Until(() => ally.State() == ENTITY_STATE.DEAD));
		Assert.Contains(CAT_LIFE_EVENTS.ATTACK_LOSS, ally.Of<EntityStats>().GetEntityStats().lifeEvents);
		Assert.Equal(new[] { NormalNotificationEnum.LOSE_FIGHT }, CatCity.Notices);
		// A lost fight takes one point off, leaving the score at -1.
		Assert.Equal(-1, ScoreManager.GetScore());
		// After its win the enemy cat can no longer attack.
		Assert.False(enemy.Of<AIController>().canAttack);
	}

	[Fact]
	public void AnAngryCatChasesARatAndTheBeatenRatLeaves()
	{
		GameObject ally = CatCity.Load(0f, 2f, aggressive: 100f);
		GameObject rat = CatCity.Load(4f, 2f, rat: true);
		ally.Of<EntityBehaviour>().CatUserAction(ENTITY_STATE.ANGRY);

		Assert.True(CatCity.Until(() => rat.State() == ENTITY_STATE.DEAD));
		Assert.Equal(new[] { NormalNotificationEnum.WIN_FIGHT_RAT }, CatCity.Notices);
		// The beaten rat first enters DEAD, and is later removed from the entity list.
		Assert.True(CatCity.Until(() => !Entities.m_entities.Contains(rat)));
	}

	[Fact]
	public void AnAngryCatWithNoEnemyInRangeWandersInstead()
	{
		GameObject ally = CatCity.Load(0f, 1f, aggressive: 100f);
		CatCity.Load(4f, 1f, rat: true);
		// The rat at (4,1) is 4 cells away from (0,1), beyond this search range of 2, so the angry
		// cat finds no enemy.
		ally.Of<AIController>().alliedSearchRange = 2f;
		ally.Of<EntityBehaviour>().CatUserAction(ENTITY_STATE.ANGRY);
		TestWorld.Step(3);
		Assert.Equal(ENTITY_STATE.WANDER, ally.State());
		Assert.False(ally.Of<AIController>().enemyCatFound);
	}

	[Fact]
	public void TheDeadWalkToTheNearestExitAndAreRemoved()
	{
		// A second exit is added; from (3,4), the exit at (4,4) is one cell away, while (0,0) is
		// seven.
		CatCity.Tile(4, 4).exitPoint = true;
		GameObject stays = CatCity.Load(0f, 1f);
		GameObject leaves = CatCity.Load(3f, 4f);
		// The camera follows the leaving cat, so the test can check that removal releases it.
		CatCity.Rig.SetCameraTarget(leaves.transform, true);
		leaves.Of<EntityBehaviour>().EntityDead();

		Assert.True(WalkUntil(leaves, () => !leaves.activeSelf));
		Assert.Equal(new Vector2(4f, 4f), Cell(leaves));
		Assert.Equal(new[] { stays }, Entities.m_entities);
		Assert.Null(CatCity.Rig.Target);
		// Another cat remains, so the game-over dialog must stay hidden.
		Assert.False(CatCity.Dialog.gameObject.activeSelf);
	}
}
