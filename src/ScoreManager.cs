using UnityEngine;

public class ScoreManager : MonoBehaviour {

    /// <summary>
    /// Scores are static, so they outlive any one ScoreManager instance and are shared by every
    /// caller.
    /// </summary>
    private static int m_score = 0;
    private static int m_scoreSpent = 0;
    private static int m_highScore = 0;

    //public references
    public UIScore scoreUIComponent;

    /// <summary>
    /// Loads the save score for both spenable and total points
    /// </summary>
    public static void LoadScore()
    {
        // Total and spent are stored separately; the spendable amount is always derived as their
        // difference.
        m_score = SaveFile.Instance.score;
        m_scoreSpent = SaveFile.Instance.scoreSpent;
        // The high score comes from the options file rather than the save file, so ResetScores
        // leaves it untouched.
        m_highScore = OptionsFile.Instance.highScore;
    }

    /// <summary>
    /// Gets the total score (doesnt take into account any scores spent)
    /// </summary>
    /// <returns>The total score.</returns>
    public static int GetScore()
    {
        return m_score;
    }

    /// <summary>
    /// Get the total score spent
    /// </summary>
    /// <returns>The total score spent.</returns>
    public static int GetScoreSpent()
    {
        return m_scoreSpent;
    }

    /// <summary>
    /// Gets the high score
    /// </summary>
    /// <returns>The high score.</returns>
    public static int GetHighScore()
    {
        return m_highScore;
    }

    /// <summary>
    /// Resets the scores to 0
    /// </summary>
    public static void ResetScores()
    {
        // The high score is not reset here, so it survives a new game.
        m_score = 0;
        m_scoreSpent = 0;
    }

    /// <summary>
    /// Updates the score
    /// </summary>
    /// <param name="scoreEvent">Score event.</param>
    public static void UpdateScore(ScoringEvents scoreEvent, int scoreToAdd = 1)
    {
        switch(scoreEvent)
        {
            // Breeding a cat is scored as zero points.
            case ScoringEvents.CAT_BRED:
                break;
            case ScoringEvents.UNLOCKED_SEGMENT:
                m_score+=5;
                break;
            case ScoringEvents.CAT_COMBAT_LOSS:
                // The score can go below zero, and spendable score can go negative if spending
                // already exceeds it.
                m_score-=1;
                break;
            case ScoringEvents.CAT_COMBAT_WIN:
                m_score+=1;
                break;
            case ScoringEvents.PLENTIFUL_FOOD:
                m_score+=1;
                break;
            case ScoringEvents.PLENTIFUL_SLEEP:
                m_score+=1;
                break;
            case ScoringEvents.CAT_JOINED:
                m_score+=1;
                break;
            case ScoringEvents.ADD_SCORE:
                m_score+=1;
                break;
            case ScoringEvents.TASK_COMPLETE:
                // scoreToAdd is only used for TASK_COMPLETE, and zero or negative values are
                // ignored.
                if (scoreToAdd > 0)
                {
                    m_score += scoreToAdd;
                }
                break;
            default:
                break;
        }

        Debug.Log("SCORE:" + m_score);
    }

    /// <summary>
    /// Spends the score.
    /// </summary>
    /// <param name="cost">Cost.</param>
    public static void SpendScore(int cost)
    {
        // No affordability check is made here; callers are expected to check CanAffordNextSegment
        // first.
        m_scoreSpent += cost;
        Debug.Log("SCORE:" + m_score);
        Debug.Log("AVAILABLE SCORE:" + GetSpendableScore());
    }

    /// <summary>
    /// Checks whether the user can enough to purchase the next segment
    /// </summary>
    /// <returns><c>true</c>, if afford next segment was caned, <c>false</c> otherwise.</returns>
    public static bool CanAffordNextSegment()
    {
        // Example: total 20, spent 12, cost 8 gives 8 >= 8, so the next segment is affordable.
        return GetSpendableScore() >= SaveFile.Instance.NextSegmentCost;
    }

    /// <summary>
    /// Gets the spendable score
    /// </summary>
    /// <returns>The spendable score.</returns>
    public static int GetSpendableScore()
    {
        return m_score - m_scoreSpent;
    }


    /// <summary>
    /// The high score only follows the total score upward, once per frame, so the display can lag
    /// by one frame.
    /// </summary>
    private void Update()
    {
        //update the UI
        scoreUIComponent.UpdateScoreText(GetSpendableScore(), m_score, m_highScore);

        //update high score
        if (m_score >= m_highScore)
            m_highScore = m_score;
    }
}
