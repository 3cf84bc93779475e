/*
 * Checks the score rules and their display. Static ScoreManager methods change the total, spent
 * and high scores, with SaveFile and OptionsFile as their backing store. A ScoreManager component
 * on a Main object feeds a UIScore panel. BuildScore wires the panel and the manager while they
 * are inactive, and the tests step frames before reading the panel's text.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>ScoreManager and UIScore.</summary>
public class ScoreTests
{
	public ScoreTests()
	{
		TestWorld.Reset();
		// The English locale fixes the panel labels that the tests look into.
		L10n.Init("en");
	}

	/// <summary>The score panel and a ScoreManager fed by it, as the Hud scene wires them.</summary>
	static UIScore BuildScore()
	{
		// Total and high score start hidden because ButtonClick toggles both of them together.
		GameObject panel = Wire.Inactive("UIScore");
		UIScore ui = panel.AddComponent<UIScore>();
		ui.spendableScore = Wire.Child<Text>(panel, "Spendable");
		ui.totalScore = Wire.Child<Text>(panel, "Total");
		ui.highScore = Wire.Child<Text>(panel, "High");
		ui.totalScoreObj = ui.totalScore.gameObject;
		ui.highScoreObj = ui.highScore.gameObject;
		ui.totalScoreObj.SetActive(false);
		ui.highScoreObj.SetActive(false);
		GameObject main = Wire.Inactive("Main");
		// The manager sits on its own inactive object; the panel is activated first so it is awake
		// when the manager starts.
		main.AddComponent<ScoreManager>().scoreUIComponent = ui;
		panel.SetActive(true);
		main.SetActive(true);
		return ui;
	}

	[Fact]
	public void ScoreManagerShowsTheLoadedScoresAndTheOptionsFileKeepsTheHighScore()
	{
		// 10 earned and 4 spent make the spendable 6 shown; 12 is the stored high score.
		SaveFile.Instance.score = 10;
		SaveFile.Instance.scoreSpent = 4;
		OptionsFile.Instance.highScore = 12;
		ScoreManager.LoadScore();
		UIScore ui = BuildScore();

		EngineHost.Step();
		Assert.Equal("6", ui.spendableScore.text);
		Assert.Contains("10", ui.totalScore.text);
		Assert.Contains("12", ui.highScore.text);

		// Adding 5 gives a total of 15 and spendable 11; since 15 is above 12, the high score
		// rises to 15.
		ScoreManager.UpdateScore(ScoringEvents.TASK_COMPLETE, 5);
		TestWorld.Step(2);
		Assert.Equal("11", ui.spendableScore.text);
		Assert.Contains("15", ui.highScore.text);

		ui.ButtonClick();
		Assert.True(ui.totalScoreObj.activeSelf && ui.highScoreObj.activeSelf);
		ui.ButtonClick();
		Assert.False(ui.totalScoreObj.activeSelf || ui.highScoreObj.activeSelf);

		// The options file takes the high score when saved and gives it back to the next game.
		OptionsFile.Instance.Save();
		OptionsFile.Instance.highScore = 0;
		OptionsFile.Instance.Load();
		SaveFile.Instance.score = 0;
		SaveFile.Instance.scoreSpent = 0;
		ScoreManager.LoadScore();
		Assert.Equal(15, ScoreManager.GetHighScore());
		Assert.Equal(0, ScoreManager.GetScore());
	}

	/// <summary>
	/// UNLOADED rows: UNLOCKED_SEGMENT and CAT_COMBAT_LOSS ignore the amount and give +5 and -1,
	/// CAT_BRED gives nothing, and ADD_SCORE gives 1. TASK_COMPLETE adds the amount, but -3 leaves
	/// the total at 0.
	/// </summary>
	[Theory]
	[InlineData(ScoringEvents.CAT_BRED, 9, 0)]
	[InlineData(ScoringEvents.UNLOCKED_SEGMENT, 9, 5)]
	[InlineData(ScoringEvents.CAT_COMBAT_LOSS, 9, -1)]
	[InlineData(ScoringEvents.ADD_SCORE, 9, 1)]
	[InlineData(ScoringEvents.TASK_COMPLETE, 9, 9)]
	[InlineData(ScoringEvents.TASK_COMPLETE, -3, 0)]
	public void EachScoringEventMovesTheTotalByItsOwnAmount(ScoringEvents scoringEvent, int amount, int expected)
	{
		ScoreManager.UpdateScore(scoringEvent, amount);
		Assert.Equal(expected, ScoreManager.GetScore());
	}

	[Fact]
	public void SpendingLowersOnlyTheSpendableScoreWhichDecidesIfTheNextSegmentIsAffordable()
	{
		// For a cost of 10: earning 13 and spending 3 leaves total 13, spent 3 and spendable 10,
		// which is just affordable. One loss then drops the total to 12 and the spendable to 9.
		int cost = SaveFile.Instance.NextSegmentCost;
		ScoreManager.UpdateScore(ScoringEvents.TASK_COMPLETE, cost + 3);
		ScoreManager.SpendScore(3);

		Assert.Equal(cost + 3, ScoreManager.GetScore());
		Assert.Equal(3, ScoreManager.GetScoreSpent());
		Assert.Equal(cost, ScoreManager.GetSpendableScore());
		Assert.True(ScoreManager.CanAffordNextSegment());

		ScoreManager.UpdateScore(ScoringEvents.CAT_COMBAT_LOSS);
		Assert.False(ScoreManager.CanAffordNextSegment());
	}

	[Fact]
	public void HighScoreOnlyRisesAndOutlivesANewGame()
	{
		UIScore ui = BuildScore();
		// +5 from the unlock, then two losses bring the score to 3 while the high score stays at
		// its peak of 5.
		ScoreManager.UpdateScore(ScoringEvents.UNLOCKED_SEGMENT);
		TestWorld.Step(2);
		ScoreManager.UpdateScore(ScoringEvents.CAT_COMBAT_LOSS);
		ScoreManager.UpdateScore(ScoringEvents.CAT_COMBAT_LOSS);
		TestWorld.Step(2);
		Assert.Equal(5, ScoreManager.GetHighScore());

		// ResetScores zeroes the running score but leaves the high score and its label.
		ScoreManager.ResetScores();
		TestWorld.Step(2);
		Assert.Equal(0, ScoreManager.GetScore());
		Assert.Equal(5, ScoreManager.GetHighScore());
		Assert.Contains("5", ui.highScore.text);
	}
}

/// <summary>Wires test objects the way a scene holds them: inactive until wired, children under a parent.</summary>
static class Wire
{
	public static GameObject Inactive(string name)
	{
		// Components added to an inactive object can be wired before they wake.
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	public static GameObject Child(GameObject parent, string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		// Passing false keeps the child's local position, rotation and scale instead of keeping
		// its world placement.
		go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		// Only the component is returned; callers reach the object through its gameObject.
		return Child(parent, name).AddComponent<T>();
	}
}
