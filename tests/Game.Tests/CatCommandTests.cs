/*
 * Tests of the player's commands: clicking a cat through the camera to open UIHud's radial menu,
 * the menu's buttons, the lite-version limit on love, and UICatWindow with its stat menu. Click
 * moves the camera over the target and releases a mouse button or a touch at the screen centre,
 * which relies on Build's camera looking straight down. Tests check the menu, the camera target
 * and the window flags after each step. A pushed LOGGING input context is used to block clicks and
 * window opening.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Cat commands: the radial selector, the radial menu of UIHud, the cat window and its stat
/// menu, over the city of CatCity.
/// </summary>
public class CatCommandTests
{
	UICatWindow Window { get { return CatCity.Window; } }

	/// <summary>
	/// Looked up on every access, so it reads null once the menu object is destroyed; the
	/// Assert.Null(Menu) checks depend on this.
	/// </summary>
	static UIRadialMenu Menu { get { return Object.FindObjectOfType<UIRadialMenu>(); } }

	public CatCommandTests()
	{
		TestWorld.Reset();
		CatCity.Build();
	}

	/// <summary>Puts the main camera over the object and releases a click (or a touch) on the screen's centre.</summary>
	static void Click(GameObject target, bool touch = false)
	{
		// Keeps the height of 20 and the downward rotation Build set, so the screen centre lies
		// over the target.
		Camera.main.transform.position = new Vector3(target.transform.position.x, 20f, target.transform.position.z);
		Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		if (touch)
		{
			// The ended touch lasts one frame and is then cleared, so later frames do not see it
			// again.
			EngineHost.SetTouches(new Touch { phase = TouchPhase.Ended, position = centre });
			EngineHost.Step();
			EngineHost.SetTouches();
			return;
		}
		EngineHost.MousePosition = centre;
		// Press and release happen on separate frames, giving a full click.
		EngineHost.MouseDown(0);
		EngineHost.Step();
		EngineHost.MouseUp(0);
		EngineHost.Step();
	}

	[Fact]
	public void ClickingACatOpensItsRadialMenuTheCameraFollowsItAndAButtonCommandsIt()
	{
		List<string> done = new List<string>();
		Messenger<string, bool>.AddListener("TaskCClickCat", (name, ok) => done.Add(name));
		GameObject cat = CatCity.Load(0f, 2f);
		Messenger.Broadcast("TaskEClickCat");

		Click(cat);
		Assert.Same(cat.Of<CatComponentCallback>(), Menu.GetCatComponent());
		Assert.Same(cat.transform, CatCity.Rig.Target);
		// A second click on the same cat must not open a second menu or record the task twice.
		Click(cat);
		Assert.Single(Object.FindObjectsOfType<UIRadialMenu>());
		Assert.Equal(new[] { "TaskCClickCat" }, done);

		// The state changes at once; closing the menu and releasing the camera only show after the
		// next frame.
		Menu.HungerButton();
		Assert.Equal(ENTITY_STATE.HUNGRY, cat.State());
		EngineHost.Step();
		Assert.Null(Menu);
		Assert.Null(CatCity.Rig.Target);
	}

	[Fact]
	public void TheSelectorPassesOverKittensEnemiesBusyCatsAndClicksOutsideTheGameContext()
	{
		GameObject kitten = CatCity.Load(0f, 1f, kitten: true, growth: 100f);
		GameObject enemy = CatCity.Load(0f, 3f, enemyCat: true);
		enemy.Of<AIController>().enemySearchRange = 0f;
		GameObject busy = CatCity.Load(4f, 2f);
		// Marks the cat as busy mating, which makes it unselectable.
		busy.Of<AIController>().SetMatingTimer(true);
		GameObject idle = CatCity.Load(2f, 4f);

		foreach (GameObject target in new[] { kitten, enemy, busy })
		{
			Click(target);
			Assert.Null(Menu);
			Assert.Null(CatCity.Rig.Target);
		}

		// While LOGGING is pushed, neither a mouse click nor a touch opens a menu.
		InputManager.AddInputContext(InputContext.LOGGING);
		Click(idle);
		Click(idle, true);
		Assert.Null(Menu);

		InputManager.RemoveInputContext(InputContext.LOGGING);
		// Once the context is removed, a touch alone selects the cat.
		Click(idle, true);
		Assert.Same(idle.transform, CatCity.Rig.Target);
		Assert.NotNull(Menu);
	}

	[Theory]
	[InlineData("SleepButton", ENTITY_STATE.SLEEPY)]
	[InlineData("AngryButton", ENTITY_STATE.ANGRY)]
	[InlineData("LoveButton", ENTITY_STATE.LOVE)]
	public void EachRadialButtonSetsItsStateAndClosesTheMenu(string button, ENTITY_STATE state)
	{
		GameObject cat = CatCity.Load(0f, 2f);
		Click(cat);
		// Calls the public button method named by the theory data, on the open menu.
		typeof(UIRadialMenu).GetMethod(button).Invoke(Menu, null);
		Assert.Equal(state, cat.State());
		EngineHost.Step();
		Assert.Null(Menu);
	}

	[Theory]
	[InlineData(true, 6, false)]
	[InlineData(true, 5, true)]
	[InlineData(false, 6, true)]
	public void TheLiteVersionRefusesLoveOnceTheCityHasSixCats(bool lite, int cats, bool love)
	{
		GameManager.Version.isLiteVersion = lite;
		for (int i = 0; i < cats; i++)
		{
			CatCity.Load(0f, 1f);
		}
		// The first loaded cat receives the order; the cat count is what the restriction checks.
		GameObject cat = CatCity.Entities.m_entities[0];

		cat.Of<CatComponentCallback>().SetLove();
		// A refused order leaves the cat wandering and opens the dialog with the restriction
		// title.
		Assert.Equal(love ? ENTITY_STATE.LOVE : ENTITY_STATE.WANDER, cat.State());
		Assert.Equal(!love, CatCity.Dialog.gameObject.activeSelf);
		if (!love)
		{
			Assert.Equal(L10n.Get(L10n.LocaleSection.GlobalMessages, "RestrictionTitle"), CatCity.Dialog.titleText.text);
		}
	}

	[Fact]
	public void TheStatButtonOpensTheCatWindowOnTheCatsStatsWhoseButtonsCommandIt()
	{
		List<string> done = new List<string>();
		Messenger<string, bool>.AddListener("TaskCOpenStatMenu", (name, ok) => done.Add(name));
		GameObject cat = CatCity.Load(0f, 2f, 80f, 60f, aggressive: 75f);
		Messenger.Broadcast("TaskEOpenStatMenu");

		Click(cat);
		Menu.StatButton();
		EngineHost.Step();
		Assert.True(Window.Open && Window.StatOpen);
		Assert.True(Window.catWindow.activeSelf && Window.statMenu.gameObject.activeSelf);
		Assert.Null(Menu);
		Assert.Same(cat.transform, CatCity.Rig.Target);
		UIStatMenu stats = Window.statMenu;
		Assert.Equal(cat.Of<EntityStats>().GetName(), stats.catname.text);
		// An aggression of 75 is shown as the whole number "75".
		Assert.Equal("75", stats.aggressiveText.text);
		// The slider holds happiness scaled from 0..100 down to 0..1, compared to 3 decimals.
		Assert.Equal(cat.Of<EntityStats>().GetHappiness() / 100f, stats.happinessSlider.value, 3);

		Click(cat);
		Menu.StatButton();
		// Reopening the stat menu on the same cat does not record the task a second time.
		Assert.Equal(new[] { "TaskCOpenStatMenu" }, done);

		stats.LazyButton();
		// Six frames of 0.1 s cover the 0.5 s stat refresh Build sets, so the action label has
		// caught up with the new state.
		TestWorld.Step(6, 0.1f);
		Assert.Equal(ENTITY_STATE.SLEEPY, cat.State());
		Assert.Equal(L10n.Get(L10n.LocaleSection.CatActions, "SleepyAction"), stats.catAction.text);
	}

	[Fact]
	public void ClickingAnotherCatClosesTheCatWindowButClickingTheSameCatKeepsIt()
	{
		GameObject a = CatCity.Load(0f, 1f);
		GameObject b = CatCity.Load(4f, 1f);
		Click(a);
		Menu.StatButton();

		Click(b);
		// Selecting another cat closes the window, while the camera moves to the new cat.
		Assert.False(Window.Open || Window.StatOpen);
		Assert.Same(b.transform, CatCity.Rig.Target);
		Menu.StatButton();

		Click(b);
		Assert.True(Window.StatOpen);
		Assert.Same(b.Of<CatComponentCallback>(), Menu.GetCatComponent());
	}

	[Fact]
	public void TheCatWindowListsTheColonyAndFollowsItsChangesOnlyWhileOpen()
	{
		GameObject cat = CatCity.Load(0f, 1f);
		CatCity.Load(4f, 1f, enemyCat: true).Of<AIController>().enemySearchRange = 0f;
		GameObject kitten = CatCity.Load(4f, 3f, kitten: true, growth: 100f);
		string names = cat.Of<EntityStats>().GetName() + "\n" + kitten.Of<EntityStats>().GetName();

		// The same call toggles the window: this call opens it, and the one below closes it.
		CatCity.Hud.OpenManagedWindow((int)windowEnum.CATS);
		Assert.True(Window.Open && Window.catWindow.activeSelf);
		Assert.False(Window.StatOpen);
		// Names are joined by newlines in entity order; the enemy cat is left out, while the
		// kitten is listed.
		Assert.Equal(names, Window.catListText.text);

		CatCity.Entities.SpawnEntity(ENTITY_SPAWN_TYPE.RANDOM);
		names += "\n" + CatCity.Entities.m_entities.Last().Of<EntityStats>().GetName();
		// While the window is open, a new spawn appears in the list at once.
		Assert.Equal(names, Window.catListText.text);

		CatCity.Hud.OpenManagedWindow((int)windowEnum.CATS);
		Assert.False(Window.Open || Window.catWindow.activeSelf);
		CatCity.Entities.SpawnEntity(ENTITY_SPAWN_TYPE.RANDOM);
		// While closed, the list is not updated.
		Assert.Equal(names, Window.catListText.text);

		InputManager.AddInputContext(InputContext.LOGGING);
		Window.OpenWindow();
		// Under LOGGING, the window refuses to open.
		Assert.False(Window.Open);
	}

	[Fact]
	public void ACatLockedInMatingClosesItsMenusAndReleasesTheCamera()
	{
		GameObject cat = CatCity.Load(0f, 2f);
		Click(cat);
		Menu.StatButton();
		Click(cat);

		cat.Of<AIController>().SetMatingTimer(true);
		// One frame is enough for the mating lock to close the menu and the stat window and
		// release the camera.
		EngineHost.Step();
		Assert.Null(Menu);
		Assert.False(Window.Open || Window.StatOpen || Window.statMenu.gameObject.activeSelf);
		Assert.Null(CatCity.Rig.Target);
	}
}
