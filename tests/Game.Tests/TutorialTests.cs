/*
 * Checks UITutorial, which opens on the OpenTutorialInfo message with NEW_GAME. It pauses
 * Time.timeScale, pushes a TUTORIAL input context and pages through newGameTutorialItems, taking
 * titles and descriptions from L10n.GetTutorial by page index. Right after Next, the first holder
 * shows the previous page and the second the new one, while a locale change writes the current
 * page into both. The progress fill is the page number over the page count, 1/3, 2/3 and 1 for
 * three pages. Closing restores time and the GAME context.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>UITutorial, opened by the loading screen for a new city.</summary>
public class TutorialTests
{
	public TutorialTests()
	{
		TestWorld.Reset();
		// English fixes the button and title strings compared against L10n.
		L10n.Init("en");
	}

	/// <summary>The tutorial window as the Hud scene holds it, with three pages.</summary>
	internal static UITutorial BuildTutorial(Transform parent = null)
	{
		// The root stays inactive while wired. Dimmer and holder start hidden, and each of the
		// three pages has only a sprite named Page0 to Page2.
		GameObject root = Wire.Inactive("UITutorialInfo");
		root.transform.SetParent(parent, false);
		UITutorial tutorial = root.AddComponent<UITutorial>();
		root.AddComponent<Animator>();
		tutorial.dimmer = Wire.Child(root, "Dimmer", false);
		GameObject holder = tutorial.holder = Wire.Child(root, "Holder", false);
		tutorial.itemHolder1 = Wire.Child(holder, "Item1");
		tutorial.titleText1 = Wire.Child<Text>(tutorial.itemHolder1, "Title");
		tutorial.descriptionText1 = Wire.Child<Text>(tutorial.itemHolder1, "Description");
		tutorial.tutorialImage1 = Wire.Child<Image>(tutorial.itemHolder1, "Image");
		tutorial.itemHolder2 = Wire.Child(holder, "Item2");
		tutorial.titleText2 = Wire.Child<Text>(tutorial.itemHolder2, "Title");
		tutorial.descriptionText2 = Wire.Child<Text>(tutorial.itemHolder2, "Description");
		tutorial.tutorialImage2 = Wire.Child<Image>(tutorial.itemHolder2, "Image");
		tutorial.progressImage = Wire.Child<Image>(holder, "Progress");
		tutorial.windowTitle = Wire.Child<Text>(holder, "WindowTitle").gameObject;
		tutorial.backButton = Wire.Child(holder, "BackButton");
		Wire.Child<Text>(tutorial.backButton, "Text");
		tutorial.nextButton = Wire.Child(holder, "NextButton");
		Wire.Child<Text>(tutorial.nextButton, "Text");
		for (int i = 0; i < 3; i++)
		{
			tutorial.newGameTutorialItems.Add(new TutorialInfoItem { sprite = new Sprite { name = "Page" + i } });
		}
		root.SetActive(true);
		return tutorial;
	}

	/// <summary>The loading screen, closed as SceneManager closes it, after LoadSave read the save (or none).</summary>
	static void CloseLoadingScreen()
	{
		// Built directly rather than through SceneManager; LoadSave runs after the screen is wired
		// and before it closes.
		GameObject root = Wire.Inactive("Loading");
		LoadingScene loading = root.AddComponent<LoadingScene>();
		loading.loadingScreenAnimator = root.AddComponent<Animator>();
		loading.loadingScript = root.AddComponent<UILoading>();
		loading.loadingScript.cityName = Wire.Child<Text>(root, "City");
		loading.loadingScript.populationText = Wire.Child<Text>(root, "Population");
		loading.loadingScript.yeartext = Wire.Child<Text>(root, "Year");
		root.SetActive(true);
		SaveFile.Instance.LoadSave();

		bool closed = false;
		// The second callback marks the close; up to 300 frames, 6 s, are run, and the assert
		// fails the test if it never comes.
		loading.OnSceneClose(name => { }, name => closed = true);
		for (int i = 0; i < 300 && !closed; i++)
		{
			EngineHost.Step();
		}
		Assert.True(closed);
	}

	static void Open()
	{
		// Opens the tutorial directly, without the loading screen.
		Messenger<TUT_INFO_STATE>.Broadcast("OpenTutorialInfo", TUT_INFO_STATE.NEW_GAME);
	}

	[Fact]
	public void ANewCityOpensTheTutorialPausedAndNextWalksItToTheEnd()
	{
		UITutorial tutorial = BuildTutorial();
		// Reset left no save, so closing the loading screen counts as a new city and opens the
		// tutorial.
		CloseLoadingScreen();

		Assert.True(tutorial.IsOpen());
		Assert.True(tutorial.holder.activeSelf && tutorial.dimmer.activeSelf);
		Assert.False(tutorial.backButton.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(InputContext.TUTORIAL, InputManager.GetCurrentContext());
		Assert.NotEqual("", tutorial.titleText1.text);
		Assert.Equal(L10n.GetTutorial(0).Key, tutorial.titleText1.text);
		Assert.Equal(L10n.Get(L10n.LocaleSection.Hud, "TutorialTitle"), tutorial.windowTitle.GetComponent<Text>().text);
		Assert.Equal(1f / 3f, tutorial.progressImage.fillAmount, 4);

		// Two Next clicks reach the last of three pages, so the fill is 1.
		tutorial.NextButtonClicked();
		tutorial.NextButtonClicked();
		TestWorld.Step(10);
		Assert.Equal(L10n.GetTutorial(2).Key, tutorial.titleText2.text);
		Assert.Equal(1f, tutorial.progressImage.fillAmount, 4);

		// Next on the last page closes the tutorial and undoes the pause and the input context.
		tutorial.NextButtonClicked();
		Assert.False(tutorial.IsOpen());
		Assert.False(tutorial.holder.activeSelf || tutorial.dimmer.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(InputContext.GAME, InputManager.GetCurrentContext());
	}

	[Fact]
	public void AReturningCityClosesTheLoadingScreenWithoutTheTutorial()
	{
		UITutorial tutorial = BuildTutorial();
		// Saving first lets LoadSave find a save, so the city counts as returning.
		SaveFile.Instance.Save();
		CloseLoadingScreen();

		Assert.False(tutorial.IsOpen());
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void WithNoPagesTheGameRunsOn()
	{
		UITutorial tutorial = BuildTutorial();
		// With no pages, opening neither pauses nor pushes a context.
		tutorial.newGameTutorialItems.Clear();
		Open();

		Assert.Equal(1f, Time.timeScale);
		Assert.False(tutorial.dimmer.activeSelf || InputManager.HasContext(InputContext.TUTORIAL));
	}

	[Fact]
	public void BackStepsToThePreviousPageAndHidesItselfOnTheFirst()
	{
		UITutorial tutorial = BuildTutorial();
		Open();
		tutorial.NextButtonClicked();
		Assert.True(tutorial.backButton.activeSelf);
		Assert.Equal(L10n.GetTutorial(0).Key, tutorial.titleText1.text);
		Assert.Equal(L10n.GetTutorial(1).Key, tutorial.titleText2.text);
		Assert.Same(tutorial.newGameTutorialItems[1].sprite, tutorial.tutorialImage2.sprite);
		Assert.Equal(2f / 3f, tutorial.progressImage.fillAmount, 4);

		// Back from the second page returns to the first, where the back button is hidden again.
		tutorial.BackButtonClicked();
		Assert.False(tutorial.backButton.activeSelf);
		Assert.Equal(L10n.GetTutorial(0).Key, tutorial.titleText1.text);
		Assert.Same(tutorial.newGameTutorialItems[0].sprite, tutorial.tutorialImage1.sprite);
		Assert.Equal(1f / 3f, tutorial.progressImage.fillAmount, 4);

		// Back on the first page leaves the tutorial open at page one.
		tutorial.BackButtonClicked();
		Assert.True(tutorial.IsOpen());
		Assert.Equal(1f / 3f, tutorial.progressImage.fillAmount, 4);
	}

	[Fact]
	public void OpeningAgainWhileOpenStartsOverWithoutStackingThePause()
	{
		UITutorial tutorial = BuildTutorial();
		Open();
		tutorial.NextButtonClicked();
		// Reopening restarts at the first page.
		Open();
		Assert.False(tutorial.backButton.activeSelf);
		Assert.Equal(1f / 3f, tutorial.progressImage.fillAmount, 4);

		// Three clicks pass pages two and three and then close; one close must undo the single
		// pause and context.
		for (int i = 0; i < 3; i++)
		{
			tutorial.NextButtonClicked();
		}
		Assert.False(tutorial.IsOpen());
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(InputContext.GAME, InputManager.GetCurrentContext());
		Assert.False(InputManager.HasContext(InputContext.TUTORIAL));
	}

	[Fact]
	public void ALocaleChangeRewritesTheOpenPage()
	{
		UITutorial tutorial = BuildTutorial();
		Open();
		tutorial.NextButtonClicked();
		// The English title is captured before switching locale so the rewrite can be told apart.
		string english = L10n.GetTutorial(1).Key;

		L10n.SetLocale("zh");
		Assert.NotEqual(english, tutorial.titleText1.text);
		Assert.Equal(L10n.GetTutorial(1).Key, tutorial.titleText1.text);
		Assert.Equal(L10n.GetTutorial(1).Value, tutorial.descriptionText2.text);
		Assert.Equal(L10n.Get(L10n.LocaleSection.Hud, "NextButton"), tutorial.nextButton.GetComponentInChildren<Text>().text);
	}
}
