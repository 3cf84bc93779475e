/*
 * Drives the scene manager end to end over tiny scenes. Each test resets the world and registers
 * scene factories whose roots carry a scene script. It then creates a Client object whose
 * SceneManager opens a first scene, and advances frames with TestWorld.Step. After that it checks
 * which scenes are open, what was logged and when callbacks ran. Scenes that are never registered,
 * such as Main, DebugLogging and Menu, exercise the warning paths. Frame counts are chosen against
 * the default 0.02 s step, so every waiting period in a test is a number of frames times 0.02 s.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Start and scene flow: SceneManager.Start, OpenScene / CloseScene / CloseAllScenes with
/// the loading scene and callbacks, over tiny scenes the host registers.
/// </summary>
public class SceneFlowTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so resetting here gives each test an empty world
	/// and fresh game statics.
	/// </summary>
	public SceneFlowTests()
	{
		TestWorld.Reset();
	}

	/// <summary>A scene whose root (named like the scene) carries the scene script T, wired before it wakes.</summary>
	static void Scene<T>(SCENES scene, Action<T> wire = null) where T : SceneRoot
	{
		// The factory runs when the scene is opened, not at registration. The enum name is both
		// the registration key and the root's name, which is why tests can find a scene's root
		// with GameObject.Find by that name.
		EngineHost.RegisterScene(scene.ToString(), () =>
		{
			GameObject root = new GameObject(scene.ToString());
			// Without deactivating first, AddComponent on an active object would wake the script
			// before wire had set its fields.
			root.SetActive(false);
			T script = root.AddComponent<T>();
			if (wire != null)
			{
				wire(script);
			}
			root.SetActive(true);
		});
	}

	/// <summary>The start's "Client" object; its SceneManager opens firstScene on the first Step.</summary>
	static void Client(SCENES firstScene)
	{
		GameObject client = new GameObject("Client");
		client.AddComponent<GameVersionUtility>().versionString = "1.3";
		client.AddComponent<SceneManager>().firstScene = firstScene;
	}

	static AudioSource Music()
	{
		// Single throws unless exactly one child source is named BGM, so a change in the audio
		// setup fails the test instead of reading the wrong source.
		return AudioManager.instance.GetComponentsInChildren<AudioSource>().Single(s => s.gameObject.name == "BGM");
	}

	[Fact]
	public void StartAppliesTheSavedOptionsThenTheSplashHandsOverToTheMenu()
	{
		// Loading first and then saving puts these options on disk. Setting masterVolume back to 1
		// in memory means the volume check below only passes if Start reloads the saved file.
		OptionsFile.Instance.Load();
		OptionsFile.Instance.masterVolume = 0.5f;
		OptionsFile.Instance.bgmVolume = 0.8f;
		OptionsFile.Instance.locale = "zh";
		OptionsFile.Instance.Save();
		OptionsFile.Instance.masterVolume = 1f;
		Scene<SplashScene>(SCENES.Splash);
		Scene<SceneRoot>(SCENES.Menu);
		Scene<SceneRoot>(SCENES.Messaging);
		Client(SCENES.Splash);

		TestWorld.Step();
		// 0.4 is the saved master 0.5 times the saved music 0.8; with the in-memory master of 1 it
		// would read 0.8.
		Assert.Equal(0.4f, Music().volume, 3);
		Assert.Equal("zh", L10n.GetLocaleCode());
		TestWorld.Step(5);
		Assert.True(SceneManager.IsSceneOpen(SCENES.Splash));
		Assert.NotNull(GameObject.Find("Splash"));
		// Start is expected to try DebugLogging too, and since it is not registered here it stays
		// closed and only logs a warning.
		Assert.False(SceneManager.IsSceneOpen(SCENES.DebugLogging));
		Assert.Contains(EngineHost.Log, l => l.Contains("Tried to open DebugLogging while it doesn't exist"));

		// The splash stays three seconds, opens the menu and messaging, then closes itself.
		TestWorld.Step(140);
		// So far 146 frames have run, 2.92 s, which is still under the splash's three seconds.
		Assert.False(SceneManager.IsSceneOpen(SCENES.Menu));
		TestWorld.Step(20);
		// After 166 frames, 3.32 s, the hand-over has happened.
		Assert.True(SceneManager.IsSceneOpen(SCENES.Menu));
		Assert.True(SceneManager.IsSceneOpen(SCENES.Messaging));
		Assert.False(SceneManager.IsSceneOpen(SCENES.Splash));
		Assert.Null(GameObject.Find("Splash"));
		// The test expects the Menu root to be parented under an object named MENU.
		Assert.Equal("MENU", GameObject.Find("Menu").transform.parent.name);
	}

	[Fact]
	public void ASecondOpenWhileOpeningIsDroppedWithItsCallbackAndAMissingSceneOnlyWarns()
	{
		Scene<CreditsScene>(SCENES.Credits);
		Scene<SceneRoot>(SCENES.Hud);
		// DebugLogging is unregistered, so the start opens nothing real; three frames let it
		// finish before the test opens scenes itself.
		Client(SCENES.DebugLogging);
		TestWorld.Step(3);

		bool first = false, second = false;
		// The first request mixes the unregistered Main with Credits. The second is issued in the
		// same frame while the first is still in progress.
		SceneManager.OpenScene(() => first = true, false, SCENES.Main, SCENES.Credits);
		SceneManager.OpenScene(() => second = true, false, SCENES.Hud);
		TestWorld.Step(10);
		Assert.True(first);
		Assert.False(second);
		Assert.True(SceneManager.IsSceneOpen(SCENES.Credits));
		Assert.False(SceneManager.IsSceneOpen(SCENES.Hud));
		Assert.False(SceneManager.IsSceneOpen(SCENES.Main));
		Assert.Contains(EngineHost.Log, l => l.Contains("Tried to open Main while it doesn't exist"));
		Assert.Contains(EngineHost.Log, l => l.Contains("already opening a set of scenes"));

		// Once the first open is done, the same request goes through; opening an open scene only warns.
		SceneManager.OpenScene(() => second = true, false, SCENES.Hud, SCENES.Credits);
		TestWorld.Step(10);
		Assert.True(second);
		Assert.True(SceneManager.IsSceneOpen(SCENES.Hud));
		Assert.Contains(EngineHost.Log, l => l.Contains("Trying to open Credits while it is already open"));
	}

	[Fact]
	public void TheLoadingSceneCoversTheOpenThenClosesAndANewCityGetsItsTutorial()
	{
		// The loading scene gets an animator with a 0.5 s fade-in leading to idle and a 0.5 s
		// fade-out, plus a UILoading with its three labels.
		Scene<LoadingScene>(SCENES.Loading, loading =>
		{
			Animator animator = loading.gameObject.AddComponent<Animator>();
			animator.states.Add(new Animator.State { name = "LoadingFadeIn", length = 0.5f, next = "LoadingIdle" });
			animator.states.Add(new Animator.State { name = "LoadingIdle" });
			animator.states.Add(new Animator.State { name = "LoadingFadeOut", length = 0.5f });
			loading.loadingScreenAnimator = animator;
			loading.loadingScript = loading.gameObject.AddComponent<UILoading>();
			loading.loadingScript.cityName = new GameObject("City").AddComponent<Text>();
			loading.loadingScript.populationText = new GameObject("Population").AddComponent<Text>();
			loading.loadingScript.yeartext = new GameObject("Year").AddComponent<Text>();
		});
		// The scroller lives outside the Hud scene; the test expects the Hud script to copy its
		// sensitivity of 7 onto it.
		GameObject scroller = new GameObject("Scroller");
		ScrollRect scrollRect = scroller.AddComponent<ScrollRect>();
		Scene<HudScene>(SCENES.Hud, hud =>
		{
			hud.scrollers = new[] { scroller };
			hud.mobileScrollSensitivity = 7;
		});
		Scene<CreditsScene>(SCENES.Credits);
		Client(SCENES.DebugLogging);
		TestWorld.Step(3);
		TUT_INFO_STATE? tutorial = null;
		// The Hud scene's tutorial window listens for this.
		Messenger<TUT_INFO_STATE>.AddListener("OpenTutorialInfo", state => tutorial = state);

		bool opened = false;
		// Passing true asks for the loading scene to cover the open.
		SceneManager.OpenScene(() => opened = true, true, SCENES.Hud, SCENES.Credits);
		TestWorld.Step(5);
		Assert.True(SceneManager.IsSceneOpen(SCENES.Loading));
		Assert.False(SceneManager.IsSceneOpen(SCENES.Hud));
		// Reset left the data folder empty, so the city label is expected to show the new-city
		// text.
		Assert.Equal("Your new city", GameObject.Find("City").GetComponent<Text>().text);
		TestWorld.Step(140);
		Assert.True(opened);
		Assert.True(SceneManager.IsSceneOpen(SCENES.Hud));
		Assert.Equal(7f, scrollRect.scrollSensitivity);
		Assert.Null(tutorial);
		// Fifty more frames, 1 s, cover the 0.5 s fade-out; the NEW_GAME tutorial message is
		// expected only once the loading scene has closed.
		TestWorld.Step(50);
		Assert.False(SceneManager.IsSceneOpen(SCENES.Loading));
		Assert.Equal(TUT_INFO_STATE.NEW_GAME, tutorial);

		bool closed = false;
		// Every scene but Hud is closed. Menu was never opened, so closing it only warns, and the
		// callback still runs within five frames.
		SceneManager.CloseAllScenes(() => closed = true, SCENES.Hud);
		TestWorld.Step(5);
		Assert.True(closed);
		Assert.False(SceneManager.IsSceneOpen(SCENES.Credits));
		Assert.True(SceneManager.IsSceneOpen(SCENES.Hud));
		Assert.Contains(EngineHost.Log, l => l.Contains("Trying to close Menu even though it isn't open"));
	}
}
