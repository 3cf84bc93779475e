/*
 * Tests cover OptionsFile, which saves to and loads from a fixed file under persistentDataPath,
 * and the UIOptions menu that BuildMenu wires, with the volume sliders and the mute toggle hooked
 * to the live handlers. Tests that open the menu call LoadOptionsAndLocale first, so the menu's
 * first Step reads loaded options and a matching locale. Volume reads a channel's level from the
 * AudioManager child named after the track type. The Apply test checks that changes reach the
 * file, the camera, the quality level and the locale. The Back test checks that unapplied edits
 * and a locale preview are rolled back and that no file is written.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Options: OptionsFile and the options menu (UIOptions) with live volume through AudioManager.
/// </summary>
public class OptionsTests
{
	/// <summary>
	/// The menu under test, assigned from BuildMenu in each test that opens it.
	/// </summary>
	UIOptions m_ui;

	/// <summary>
	/// Runs before each test, so options, audio and files from one test cannot leak into the next.
	/// </summary>
	public OptionsTests()
	{
		TestWorld.Reset();
	}

	/// <summary>As SceneManager.Start does before any menu opens.</summary>
	static void LoadOptionsAndLocale()
	{
		// Load must come first because the locale is read from the loaded options; with no file
		// the locale comes back as "en".
		OptionsFile.Instance.Load();
		L10n.Init(OptionsFile.Instance.locale);
	}

	static string OptionsPath
	{
		// The path uses backslash separators; ABadOrShortFileFallsBackToDefaults writes to this
		// same file.
		get { return string.Format("{0}\\Options\\Options.dat", Application.persistentDataPath); }
	}

	/// <summary>A control object of type T with a label child, as the menu's sliders, checkboxes and buttons are.</summary>
	static GameObject Control<T>(string name, Transform parent) where T : Component
	{
		GameObject control = new GameObject(name);
		control.transform.SetParent(parent, false);
		control.AddComponent<T>();
		GameObject label = new GameObject(name + "Label");
		label.transform.SetParent(control.transform, false);
		label.AddComponent<Text>();
		return control;
	}

	/// <summary>The options menu as the Options scene wires it; it starts on the next Step.</summary>
	UIOptions BuildMenu()
	{
		GameObject root = new GameObject("UIOptions");
		// The root stays inactive until every field is set, so the component starts only with a
		// complete menu.
		root.SetActive(false);
		UIOptions ui = root.AddComponent<UIOptions>();
		Transform t = root.transform;
		ui.optionsMenu = new GameObject("OptionsMenu");
		ui.optionsMenu.transform.SetParent(t, false);
		ui.masterSlider = Control<Slider>("Master", t);
		ui.bgmSlider = Control<Slider>("BGM", t);
		ui.sfxSlider = Control<Slider>("SFX", t);
		ui.sensitivitySlider = Control<Slider>("Sensitivity", t);
		// Sensitivity runs from 1 to 10; the loaded default of 5 falls inside that range.
		ui.sensitivitySlider.GetComponent<Slider>().minValue = 1f;
		ui.sensitivitySlider.GetComponent<Slider>().maxValue = 10f;
		ui.muteCheckbox = Control<Toggle>("Mute", t);
		ui.invertXCheckbox = Control<Toggle>("InvertX", t);
		ui.invertZCheckbox = Control<Toggle>("InvertZ", t);
		ui.enableShadowsCheckbox = Control<Toggle>("Shadows", t);
		ui.backButton = Control<Image>("Back", t);
		ui.applyButton = Control<Image>("Apply", t);
		ui.resumeButton = Control<Image>("Resume", t);
		ui.optionsButton = Control<Image>("Options", t);
		ui.exitToMenuButton = Control<Image>("ExitToMenu", t);
		ui.titleText = Control<Text>("Title", t);
		ui.localeName = Control<Text>("Locale", t);
		// cityName takes the Text component itself, while the other fields hold GameObjects.
		ui.cityName = Control<Text>("City", t).GetComponent<Text>();
		// The scene connects the volume controls' onValueChanged to the live volume handlers.
		ui.masterSlider.GetComponent<Slider>().onValueChanged.AddListener(v => ui.AlterMasterVolume());
		ui.bgmSlider.GetComponent<Slider>().onValueChanged.AddListener(v => ui.AlterBGM());
		ui.sfxSlider.GetComponent<Slider>().onValueChanged.AddListener(v => ui.AlterSFX());
		ui.muteCheckbox.GetComponent<Toggle>().onValueChanged.AddListener(on => ui.ToggleMute());
		root.SetActive(true);
		return ui;
	}

	static float Volume(TRACK_TYPE type)
	{
		// Matches by GameObject name, so TRACK_TYPE.BGM finds the source named "BGM"; when no
		// source matches it returns -1, and any equality assert against it fails.
		foreach (AudioSource source in AudioManager.instance.GetComponentsInChildren<AudioSource>())
		{
			if (source.gameObject.name == type.ToString())
			{
				return source.volume;
			}
		}
		return -1f;
	}

	[Fact]
	public void ApplySavesTheChangedOptionsAndUsesThem()
	{
		LoadOptionsAndLocale();
		// Adds the GAME input context before the menu is built.
		InputManager.AddInputContext(InputContext.GAME);
		GameObject cameraWrapper = new GameObject("CameraWrapper");
		// Tagged like the Main scene's rig, and disabled so it does not run during Steps; it only
		// receives the sensitivity asserted after Apply.
		cameraWrapper.tag = "CameraWrapper";
		CameraController cameraController = cameraWrapper.AddComponent<CameraController>();
		cameraController.enabled = false;
		m_ui = BuildMenu();
		TestWorld.Step();

		Assert.Equal(1f, m_ui.masterSlider.GetComponent<Slider>().value);
		Assert.Equal(5f, m_ui.sensitivitySlider.GetComponent<Slider>().value);
		Assert.Equal("Options", m_ui.titleText.GetComponent<Text>().text);
		Assert.Equal("English", m_ui.localeName.GetComponent<Text>().text);

		// NextLocale from English previews Chinese: the title and the locale name change at once,
		// before Apply.
		m_ui.NextLocale();
		m_ui.masterSlider.GetComponent<Slider>().value = 0.5f;
		m_ui.sensitivitySlider.GetComponent<Slider>().value = 8f;
		m_ui.enableShadowsCheckbox.GetComponent<Toggle>().isOn = true;
		Assert.Equal("设置", m_ui.titleText.GetComponent<Text>().text);
		Assert.Equal("中文", m_ui.localeName.GetComponent<Text>().text);
		// BGM volume is master times BGM, so 0.5 × 1 = 0.5 while the BGM slider is still at its
		// default.
		Assert.Equal(0.5f, Volume(TRACK_TYPE.BGM));

		m_ui.ApplyOptions();
		TestWorld.Step();

		Assert.False(m_ui.optionsMenu.activeSelf);
		Assert.Equal(8f, cameraController.movementSensitivity);
		// With shadows enabled the quality level is 4; SavedOptionsLoadBackWithTheirQuality shows
		// it is 2 after loading with no file.
		Assert.Equal(4, QualitySettings.GetQualityLevel());
		Assert.Equal("zh", L10n.GetLocaleCode());
		// Loading again from disk shows that the applied values were written to the file, not only
		// kept in memory.
		OptionsFile.Instance.Load();
		Assert.Equal(0.5f, OptionsFile.Instance.masterVolume);
		Assert.Equal(8f, OptionsFile.Instance.scrollSensitivity);
		Assert.True(OptionsFile.Instance.enableShadows);
		Assert.Equal("zh", OptionsFile.Instance.locale);
	}

	[Fact]
	public void BackDropsUnappliedChangesAndTheLocalePreview()
	{
		LoadOptionsAndLocale();
		InputManager.AddInputContext(InputContext.GAME);
		m_ui = BuildMenu();
		TestWorld.Step();

		// PreviousLocale from English previews Bulgarian, so the Back test has a locale change to
		// undo.
		m_ui.PreviousLocale();
		Assert.Equal("Български", m_ui.localeName.GetComponent<Text>().text);
		m_ui.masterSlider.GetComponent<Slider>().value = 0.5f;
		m_ui.bgmSlider.GetComponent<Slider>().value = 0.2f;
		m_ui.invertXCheckbox.GetComponent<Toggle>().isOn = true;
		// Master 0.5 times BGM 0.2 gives 0.1; the compare uses 4 decimal places because the float
		// product is not exact.
		Assert.Equal(0.1f, Volume(TRACK_TYPE.BGM), 4);
		// An edit made straight on the options is dropped as well.
		OptionsFile.Instance.masterVolume = 0.5f;

		// CloseOptionsMenu acts as Back: it restores the values held before the menu's edits,
		// including the direct edit to OptionsFile just above.
		m_ui.CloseOptionsMenu();

		// After rollback, master 1 times BGM 1 gives 1 again.
		Assert.Equal(1f, Volume(TRACK_TYPE.BGM));

		Assert.Equal("en", L10n.GetLocaleCode());
		Assert.Equal("Options", m_ui.titleText.GetComponent<Text>().text);
		Assert.Equal("English", m_ui.localeName.GetComponent<Text>().text);
		Assert.Equal(1f, m_ui.masterSlider.GetComponent<Slider>().value);
		Assert.False(m_ui.invertXCheckbox.GetComponent<Toggle>().isOn);
		Assert.Equal(1f, OptionsFile.Instance.masterVolume);
		Assert.False(m_ui.optionsMenu.activeSelf);
		// Back writes nothing, and since no earlier test step saved, the options file does not
		// exist.
		Assert.False(File.Exists(OptionsPath));
	}

	[Fact]
	public void EachVolumeControlDrivesItsChannelLive()
	{
		LoadOptionsAndLocale();
		m_ui = BuildMenu();
		TestWorld.Step();

		m_ui.bgmSlider.GetComponent<Slider>().value = 0.5f;
		m_ui.sfxSlider.GetComponent<Slider>().value = 0.25f;
		// The SFX slider drives both the AFX and the SFX channels.
		Assert.Equal(0.5f, Volume(TRACK_TYPE.BGM));
		Assert.Equal(0.25f, Volume(TRACK_TYPE.AFX));
		Assert.Equal(0.25f, Volume(TRACK_TYPE.SFX));

		m_ui.muteCheckbox.GetComponent<Toggle>().isOn = true;
		// Muting sets the channels to 0 without moving the sliders.
		Assert.Equal(0f, Volume(TRACK_TYPE.BGM));
		Assert.Equal(0f, Volume(TRACK_TYPE.SFX));
	}

	[Fact]
	public void SavedOptionsLoadBackWithTheirQuality()
	{
		OptionsFile options = OptionsFile.Instance;
		options.Load();
		// Loading with no file uses defaults, including quality level 2 with shadows off.
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		options.masterVolume = 0.3f;
		options.bgmVolume = 0.4f;
		options.sfxVolume = 0.6f;
		options.scrollSensitivity = 9f;
		options.invertZAxis = true;
		options.mute = true;
		options.enableShadows = true;
		// A null locale is saved, and after loading it comes back as "en".
		options.locale = null;
		options.Save();

		// This value is changed after saving so that the Load below has to overwrite it from the
		// file.
		options.masterVolume = 1f;
		options.Load();

		OptionsFile loaded = OptionsFile.Instance;
		// invertXAxis was never set, so it reads back false.
		Assert.Equal(new object[] { 0.3f, 0.4f, 0.6f, 9f, false, true, true, true, "en" },
			new object[] { loaded.masterVolume, loaded.bgmVolume, loaded.sfxVolume, loaded.scrollSensitivity,
				loaded.invertXAxis, loaded.invertZAxis, loaded.mute, loaded.enableShadows, loaded.locale });
		Assert.Equal(4, QualitySettings.GetQualityLevel());
	}

	[Theory]
	[InlineData("SomethingElse", 4)]
	[InlineData("OptionsFile", 2)]
	public void ABadOrShortFileFallsBackToDefaults(string header, int floats)
	{
		Directory.CreateDirectory(string.Format("{0}\\Options", Application.persistentDataPath));
		// BinaryWriter.Write(string) writes a length-prefixed string, and the floats follow it as
		// 4-byte values.
		using (BinaryWriter writer = new BinaryWriter(File.Create(OptionsPath)))
		{
			writer.Write(header);
			for (int i = 0; i < floats; i++)
			{
				writer.Write(0.1f);
			}
		}
		OptionsFile options = OptionsFile.Instance;
		// These non-default values are set before Load to show that the fallback overwrites them
		// with defaults.
		options.masterVolume = 0.2f;
		options.enableShadows = true;

		options.Load();

		Assert.Equal(1f, OptionsFile.Instance.masterVolume);
		Assert.Equal(5f, OptionsFile.Instance.scrollSensitivity);
		Assert.False(OptionsFile.Instance.enableShadows);
		Assert.Equal("en", OptionsFile.Instance.locale);
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.Contains(EngineHost.Log, line => line.Contains("Outdated or invalid options file"));
	}
}
