/*
 * Shows scores on the HUD: the spendable score is written as a bare number, total and high score
 * through localized templates, and a button toggles their panels together.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScore : MonoBehaviour {

    public Text spendableScore;
    public Text totalScore;
    public Text highScore;
    public GameObject totalScoreObj;
    public GameObject highScoreObj;
    /// <summary>
    /// Starts false, so the first click shows both panels and the next hides them.
    /// </summary>
    private bool m_open = false;

    public void UpdateScoreText(int spendable, int total, int highscore)
    {
        spendableScore.text = spendable.ToString();
        totalScore.text = L10n.Get(L10n.LocaleSection.Hud, "TotalScore", new string[] { total.ToString() });
        highScore.text = L10n.Get(L10n.LocaleSection.Hud, "HighScore", new string[] { highscore.ToString() });
    }

    public void ButtonClick()
    {
        if (m_open)
        {
            totalScoreObj.SetActive(false);
            highScoreObj.SetActive(false);
            m_open = false;
        }
        else
        {
            totalScoreObj.SetActive(true);
            highScoreObj.SetActive(true);
            m_open = true;
        }
    }
}
