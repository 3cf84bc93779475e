/*
 * Tests L10n against the English, Chinese and Bulgarian packs. It covers loading the saved locale
 * at startup, filling numbered slots from arguments and empty results for unknown keys. It also
 * covers falling back to English, cycling locales with wraparound, and every pack holding every
 * text the game asks for. Each test resets the world and picks its locale with Init, SetLocale or
 * the saved options.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Localisation: L10n over the packs shipped in src/Resources/Locale.
/// </summary>
public class LocaleTests
{
	/// <summary>Every key the game asks L10n.Get for, by section.</summary>
	static readonly Dictionary<L10n.LocaleSection, string> s_keys = new Dictionary<L10n.LocaleSection, string>
	{
		{ L10n.LocaleSection.MainMenu, "Title NewGameButton ResumeGameButton OptionsButton CreditsButton ExitButton" },
		{ L10n.LocaleSection.Options, "Title MasterVolume BGM SFX CameraSensitivity MuteAll InvertX InvertZ Shadows BackButton " +
			"ApplyButton ResumeButton OptionsButton ExitToMenuButton" },
		{ L10n.LocaleSection.GlobalMessages, "RestrictionTitle RestrictionCatsMessage RestrictionExpandMessage ThanksButton " +
			"ExitButton BackButton OkButton YesButton NoButton MoreButton PlayAgainButton GameOverTitle GameOverMessage " +
			"SegmentUnlockTokenTitle SegmentUnlockTokenMessage WarningTitle DeleteCurrentProgressMessage PatchNotesTitle " +
			"InsufficientSpendingScoreTitle InsufficientSpendingScoreMessage CityBlocksTitle LockedSegmentMessage " +
			"AreYouSureTitle AreYouSureUnlockMessage" },
		{ L10n.LocaleSection.Hud, "BackButton NextButton TutorialTitle TotalScore HighScore NotificationsTitle NotificationSubtitle " +
			"DescriptionSubtitle TasksTitle ActiveSubtitle ClosedSubtitle ClosedSubtitleWithValue TaskName CompletedTaskMessage " +
			"FailedTaskMessage InProgressTaskMessage" },
		{ L10n.LocaleSection.CatActions, "AggressiveAction EatingAction FightingAction HungryAction LoveAction MatingAction " +
			"SleepingAction SleepyAction WanderingAction" },
		{ L10n.LocaleSection.Loading, "PopulationSubtitle" },
	};

	public LocaleTests()
	{
		TestWorld.Reset();
	}

	[Fact]
	public void SceneManagerStartLoadsTheSavedLocale()
	{
		// bg is saved to the options file while memory holds en, so a bg result shows that start
		// read the saved options.
		OptionsFile.Instance.locale = "bg";
		OptionsFile.Instance.Save();
		OptionsFile.Instance.locale = "en";

		// The Client carries GameVersionUtility and a SceneManager starting at Splash; one step
		// runs its startup.
		GameObject client = new GameObject("Client");
		client.AddComponent<GameVersionUtility>();
		client.AddComponent<SceneManager>().firstScene = SCENES.Splash;
		TestWorld.Step();

		Assert.Equal("bg", L10n.GetLocaleCode());
		Assert.Equal("Български", L10n.GetLocale());
		Assert.Equal("Нова игра", L10n.Get(L10n.LocaleSection.MainMenu, "NewGameButton"));
		Assert.Equal("Точки: 12", L10n.Get(L10n.LocaleSection.Hud, "TotalScore", "12"));
	}

	[Fact]
	public void VariablesBecomeFormatSlotsInDeclaredOrder()
	{
		L10n.Init("en");

		// Arguments fill {0} and {1} in the order given: 40 is the cost and 12 the spendable
		// score.
		Assert.Equal("This city block costs 40 points. You have 12 points to spend.",
			L10n.Get(L10n.LocaleSection.GlobalMessages, "InsufficientSpendingScoreMessage", "40", "12"));
		// Without values the template comes back as stored.
		Assert.Equal("Score: {0}", L10n.Get(L10n.LocaleSection.Hud, "TotalScore"));

		// The title names the third argument, and the body uses all three.
		KeyValuePair<string, string> born = L10n.GetNotification(NormalNotificationEnum.MATING_SUCCESSFUL, "Tom", "Kit", "Bob");
		Assert.Equal("Bob was born", born.Key);
		Assert.Equal("Tom and Kit had a kitten called Bob. It will grow up in your city.", born.Value);

		L10n.SetLocale("zh");
		// SetLocale switches packs in place, so the next notification comes from the Chinese pack.
		Assert.Equal("Rex加入了你的城市", L10n.GetNotification(NormalNotificationEnum.ENEMY_JOINS, "Rex", "Tom").Key);
	}

	[Fact]
	public void UnknownKeysGiveEmptyTexts()
	{
		L10n.Init("en");

		Assert.Equal(string.Empty, L10n.Get(L10n.LocaleSection.Hud, "NoSuchKey"));
		Assert.Equal(string.Empty, L10n.Get(L10n.LocaleSection.Hud, "NoSuchKey", "1"));
		// No AmbientSplash pack ships: the whole section is empty.
		Assert.Equal(string.Empty, L10n.Get(L10n.LocaleSection.AmbientSplash, "Title"));
		// For a missing task, the pair's Key is null rather than empty.
		Assert.Null(L10n.GetTask("TaskNoSuchThing").Key);
	}

	[Fact]
	public void AnInvalidLocaleFallsBackToEnglish()
	{
		L10n.Init("xx");

		Assert.Equal("en", L10n.GetLocaleCode());
		Assert.Equal("English", L10n.GetLocale());

		// An unknown code is refused and the current locale is kept.
		Assert.False(L10n.SetLocale("fr"));
		Assert.Equal("en", L10n.GetLocaleCode());
		Assert.Equal("Cat City", L10n.Get(L10n.LocaleSection.MainMenu, "Title"));
	}

	[Fact]
	public void OffsetCyclesThroughTheLocalesAndWraps()
	{
		L10n.Init("en");
		int changes = 0;
		Messenger.AddListener("LocaleChanged", () => changes++);
		List<string> seen = new List<string>();

		// Locales run en, zh, bg. Two +1 steps reach bg, a third +1 wraps to en, -1 wraps back to
		// bg, and 0 stays on bg.
		foreach (int offset in new[] { 1, 1, 1, -1, 0 })
		{
			L10n.OffsetLocale(offset);
			seen.Add(L10n.GetLocaleCode() + ":" + L10n.Get(L10n.LocaleSection.MainMenu, "Title"));
		}

		Assert.Equal(new[] { "zh:猫咪城市", "bg:Град на котките", "en:Cat City", "bg:Град на котките", "bg:Град на котките" }, seen);
		// Four of the five offsets changed the locale; the 0 offset made no change and no
		// broadcast.
		Assert.Equal(4, changes);
		// Setting the current code again neither reloads nor broadcasts.
		Assert.True(L10n.SetLocale("bg"));
		Assert.Equal(4, changes);
	}

	[Fact]
	public void EveryLocaleHasEveryTextTheGameAsksFor()
	{
		// The task names checked come from the TaskHolder asset in Resources.
		TaskHolder tasks = (TaskHolder)Resources.Load("TaskHolder");
		string[] names = { "English", "中文", "Български" };
		string[] codes = { "en", "zh", "bg" };

		// Each locale is loaded in turn, with its display name checked first.
		for (int i = 0; i < codes.Length; i++)
		{
			L10n.Init(codes[i]);
			Assert.Equal(names[i], L10n.GetLocale());

			foreach (KeyValuePair<L10n.LocaleSection, string> section in s_keys)
			{
				foreach (string key in section.Value.Split(' '))
				{
					// Two values cover the callers with the most arguments.
					string text = L10n.Get(section.Key, key, "7", "8");
					// An empty result, a leftover @ or an unfilled slot brace fails the check,
					// naming the locale and key.
					Assert.False(text == string.Empty || text.Contains("@") || text.Contains("{"), codes[i] + " " + key + ": " + text);
				}
			}
			foreach (NormalNotificationEnum type in Enum.GetValues(typeof(NormalNotificationEnum)))
			{
				KeyValuePair<string, string> note = L10n.GetNotification(type, "A", "B", "C");
				Assert.False(string.IsNullOrEmpty(note.Key) || string.IsNullOrEmpty(note.Value) || (note.Key + note.Value).Contains("@"),
					codes[i] + " " + type);
			}
			foreach (Task task in tasks.tasks)
			{
				KeyValuePair<string, string> text = L10n.GetTask(task.taskName);
				Assert.False(string.IsNullOrEmpty(text.Key) || string.IsNullOrEmpty(text.Value), codes[i] + " " + task.taskName);
			}
			// Pages 0 to 4 must each have both a title and a body.
			for (int page = 0; page < 5; page++)
			{
				Assert.False(string.IsNullOrEmpty(L10n.GetTutorial(page).Key) || string.IsNullOrEmpty(L10n.GetTutorial(page).Value));
			}
		}
	}
}
