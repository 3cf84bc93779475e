/*
 * Binds the options menu controls to the OptionsFile singleton and also drives the pause-menu
 * buttons. LoadOptions copies stored values into the sliders and toggles. The Alter and ToggleMute
 * handlers push each change to AudioManager as soon as the control moves. ApplyOptions copies the
 * controls back into OptionsFile, updates camera sensitivity and quality, saves, and then closes.
 * Closing calls OptionsFile.Revert, then reloads the controls and the L10n locale from
 * OptionsFile. Labels are refilled from L10n on every "LocaleChanged" message received while the
 * component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class for handling the options menu with sliders, checkboxes and buttons
/// </summary>
public class UIOptions : UICore
{
    /// <summary>
    /// Panel shown by OpenOptionsMenu and hidden by CloseOptionsMenu.
    /// </summary>
    public GameObject optionsMenu;
    /// <summary>
    /// The slider and checkbox fields are containers: the code reads the first Slider or Toggle
    /// found on them and writes the first child Text as the label, searching inactive children too.
    /// </summary>
    public GameObject bgmSlider;
    public GameObject masterSlider;
    public GameObject sfxSlider;
    public GameObject sensitivitySlider;
    public GameObject muteCheckbox;
    public GameObject invertXCheckbox;
    public GameObject invertZCheckbox;
    public GameObject enableShadowsCheckbox;
    public GameObject backButton;
    public GameObject applyButton;
    public GameObject titleText;
    public GameObject resumeButton;
    public GameObject optionsButton;
    public GameObject exitToMenuButton;
    /// <summary>
    /// Shows the current locale name; both LoadOptions and LoadMenuText refresh it.
    /// </summary>
    public GameObject localeName;
    /// <summary>
    /// Written only while the GAME input context exists, because the name comes from SaveFile.
    /// </summary>
    public Text cityName;



    void Start()
    {
        LoadOptions();
    }


    /// <summary>
    /// The listener lives only while the component is enabled and is removed in OnDisable, so a
    /// hidden menu does not relabel itself.
    /// </summary>
    void OnEnable()
    {
        Messenger.AddListener("LocaleChanged", LoadMenuText);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("LocaleChanged", LoadMenuText);
    }


    public void ButtonResumeGame()
    {
        GameManager.ResumeGame();
        // Time restarts only if the tutorial info window is closed, so an open tutorial keeps the
        // game paused after resuming.
        if (!GameManager.s_UITutorialIInfo.IsOpen())
        {
            Time.timeScale = 1;
        }
    }


    public void ExitGame()
    {
        // timeScale is global and outlives the scene, so it is reset before leaving; otherwise the
        // next scene would start frozen.
        Time.timeScale = 1;
        GameManager.ExitGame(false);
    }


    /// <summary>
    /// Loads the current options into the menu controls.
    /// </summary>
    private void LoadOptions()
    {
        OptionsFile options = OptionsFile.Instance;

        // Index 0 throws if the object has no Slider anywhere beneath it.
        masterSlider.GetComponentsInChildren<Slider>(true)[0].value = options.masterVolume;
        bgmSlider.GetComponentsInChildren<Slider>(true)[0].value = options.bgmVolume;
        sfxSlider.GetComponentsInChildren<Slider>(true)[0].value = options.sfxVolume;
        sensitivitySlider.GetComponentsInChildren<Slider>(true)[0].value = options.scrollSensitivity;
        invertXCheckbox.GetComponent<Toggle>().isOn = options.invertXAxis;
        invertZCheckbox.GetComponent<Toggle>().isOn = options.invertZAxis;
        enableShadowsCheckbox.GetComponent<Toggle>().isOn = options.enableShadows;
        muteCheckbox.GetComponent<Toggle>().isOn = options.mute;

        localeName.GetComponent<Text>().text = L10n.GetLocale();

        // Outside a game, for example from the main menu, no save is loaded, so the city name is
        // skipped.
        if(InputManager.HasContext(InputContext.GAME))
        {
            this.cityName.text = SaveFile.Instance.cityName;
        }

        LoadMenuText();
    }


    /// <summary>
    /// Applies the options and saves them.
    /// </summary>
    public void ApplyOptions()
    {
        OptionsFile options = OptionsFile.Instance;

        // Sound volume options
        options.masterVolume = masterSlider.GetComponentsInChildren<Slider>(true)[0].value;
        options.bgmVolume = bgmSlider.GetComponentsInChildren<Slider>(true)[0].value;
        options.sfxVolume = sfxSlider.GetComponentsInChildren<Slider>(true)[0].value;
        options.scrollSensitivity = sensitivitySlider.GetComponentsInChildren<Slider>(true)[0].value;
        options.mute = muteCheckbox.GetComponent<Toggle>().isOn;

        // Control setting options
        options.invertXAxis = invertXCheckbox.GetComponent<Toggle>().isOn;
        options.invertZAxis = invertZCheckbox.GetComponent<Toggle>().isOn;
        options.enableShadows = enableShadowsCheckbox.GetComponent<Toggle>().isOn;

        // Apply camera input change
        if (GameManager.s_CameraManager)
        {
            // The camera manager exists only in scenes that have one, so the sensitivity is
            // applied live only when it is present.
            GameManager.s_CameraManager.movementSensitivity = options.scrollSensitivity;
        }

        // Runs after enableShadows is assigned so the quality update sees the new value.
        OptionsFile.Instance.SetGameQuality();

        // PreviousLocale and NextLocale change L10n directly, so the chosen locale is read back
        // from L10n here.
        options.locale = L10n.GetLocaleCode();
        options.Save();

        // Save must come first, because CloseOptionsMenu reverts OptionsFile and then resets the
        // controls and locale from it.
        CloseOptionsMenu();
    }


    /// <summary>
    /// Opens the options menu
    /// </summary>
    public void OpenOptionsMenu()
    {
        optionsMenu.SetActive(true);
    }


    /// <summary>
    /// Closes the options menu. Any changes made will only stay if the player doesnt click the "Back" button
    /// </summary>
    public void CloseOptionsMenu()
    {
        // Revert runs before LoadOptions so the controls show the reverted values. SetLocale then
        // undoes any locale browsing that was not saved.
        OptionsFile.Revert();
        LoadOptions();
        L10n.SetLocale(OptionsFile.Instance.locale);
        optionsMenu.SetActive(false);
        // Without a GAME context the options live in their own scene, so that scene is closed
        // rather than only hiding the panel.
        if (!InputManager.HasContext(InputContext.GAME))
        {
            SceneManager.CloseScene(null, SCENES.Options);
        }
    }


    /// <summary>
    /// Alters the master volume slider
    /// </summary>
    public void AlterMasterVolume()
    {
        // The volume handlers apply at once for preview; OptionsFile is not touched until
        // ApplyOptions.
        float volume = masterSlider.GetComponentsInChildren<Slider>(true)[0].value;
        AudioManager.SetMasterVolume(volume);
    }


    /// <summary>
    /// Alters the background music volume slider
    /// </summary>
    public void AlterBGM()
    {
        float volume = bgmSlider.GetComponentsInChildren<Slider>(true)[0].value;
        AudioManager.SetBGMVolume(volume);
    }


    /// <summary>
    /// Alters the sound effects volume slider
    /// </summary>
    public void AlterSFX()
    {
        float volume = sfxSlider.GetComponentsInChildren<Slider>(true)[0].value;
        AudioManager.SetSFXVolume(volume);
    }


    /// <summary>
    /// Toggles if the game should be muted or not.
    /// </summary>
    public void ToggleMute()
    {
        bool muted = muteCheckbox.GetComponent<Toggle>().isOn;
        AudioManager.SetMute(muted);
    }

    public void PreviousLocale()
    {
        // Steps L10n's locale by one; OptionsFile records the locale only in ApplyOptions.
        L10n.OffsetLocale(-1);
    }

    public void NextLocale()
    {
        L10n.OffsetLocale(1);
    }


    private void LoadMenuText()
    {
        titleText.GetComponent<Text>().text = L10n.Get(L10n.LocaleSection.Options, "Title");

        masterSlider.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Options, "MasterVolume");
        bgmSlider.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Options, "BGM");
        sfxSlider.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Options, "SFX");
        sensitivitySlider.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Options, "CameraSensitivity");
        muteCheckbox.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Options, "MuteAll");

        invertXCheckbox.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Options, "InvertX");
        invertZCheckbox.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Options, "InvertZ");
        enableShadowsCheckbox.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Options, "Shadows");

        backButton.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Options, "BackButton");
        applyButton.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Options, "ApplyButton");

        // The pause-menu buttons (resume, options, exit) are labelled here as well, from the
        // Options section.
        resumeButton.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Options, "ResumeButton");
        optionsButton.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Options, "OptionsButton");
        exitToMenuButton.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Options, "ExitToMenuButton");

        localeName.GetComponent<Text>().text = L10n.GetLocale();
    }
}
