/*
 * Fills the loading screen labels from the save file each time the screen is enabled. An empty
 * city name falls back to a fixed label, and a population of 0 is shown as "2". The year label
 * comes from the system clock.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UILoading : MonoBehaviour {
    public Text cityName;
    public Text populationText;
    public Text yeartext;

    void OnEnable()
    {
        SetText();
    }

    public void SetText()
    {
        // A null or empty saved name shows "Your new city".
        string defaultCityName = SaveFile.Instance.cityName;
        if (string.IsNullOrEmpty(defaultCityName))
        {
            cityName.text = "Your new city";
        }
        else
        {
            cityName.text = SaveFile.Instance.cityName;
        }

        int catPopNum = SaveFile.Instance.GetCatPopulation();
        // With no saved cats, such as a fresh game, the subtitle is given "2" in place of the
        // count.
        if (catPopNum == 0)
            populationText.text = L10n.Get(L10n.LocaleSection.Loading, "PopulationSubtitle", "2");
        else
            populationText.text = L10n.Get(L10n.LocaleSection.Loading, "PopulationSubtitle", catPopNum.ToString());
    
        yeartext.text = DateTime.Now.Year.ToString();

    }
}
