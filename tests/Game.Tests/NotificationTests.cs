/*
 * Tests build a UINotifications window in code, add notifications through AddNotification, and
 * check the visible rows, the badge count and the description panel. Most checks follow a
 * TestWorld.Step so that queued UI work has run first. Rows reads the list top to bottom, and
 * Badge gives the badge text, or "hidden" when the badge is inactive. The tests cover the cap on
 * kept notifications, rebuilding from the save, a type missing from the asset, the input-context
 * and toggle rules of the window button, locale changes, and templates given too few fillers.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Notifications: UINotifications over the shipped list (Resources "NormalNotificationHolder").
/// </summary>
public class NotificationTests
{
	/// <summary>
	/// The window under test; every test assigns it from Build before Rows or Badge read through
	/// it.
	/// </summary>
	UINotifications m_notes;

	/// <summary>
	/// xUnit creates a new instance for each test, so every test starts from a reset world with
	/// English text, which the asserted strings assume.
	/// </summary>
	public NotificationTests()
	{
		TestWorld.Reset();
		L10n.Init("en");
	}

	/// <summary>The notification window as the Hud scene holds it; it is enabled at once.</summary>
	UINotifications Build(int maxNotifications)
	{
		// The row prefab's Text starts as "(row)", so a row whose text is never rewritten still
		// shows that marker, as the too-few-fillers test checks.
		GameObject item = new GameObject("NotificationItem");
		item.AddComponent<RectTransform>();
		item.AddComponent<UINotificationItem>().notificationText = Wire.Child<Text>(item, "Text");
		item.GetComponent<UINotificationItem>().notificationText.text = "(row)";
		EngineHost.MakePrefab(item);

		GameObject root = new GameObject("UINotifications");
		// The root stays inactive while its fields are assigned; Unity runs the component's
		// enable-time callbacks only at SetActive(true) at the end, when everything is wired.
		root.SetActive(false);
		UINotifications n = root.AddComponent<UINotifications>();
		n.notificationWindow = Wire.Child(root, "Window");
		n.notificationWindow.SetActive(false);
		n.windowNotificationItems = Wire.Child(n.notificationWindow, "Items");
		n.windowNotificationDesc = Wire.Child(n.notificationWindow, "Description");
		n.windowNotificationDesc.SetActive(false);
		GameObject holder = new GameObject("Holder");
		holder.AddComponent<RectTransform>();
		holder.transform.SetParent(n.windowNotificationItems.transform, false);
		n.notificationItemHolder = holder;
		n.notificationPrefab = item;
		n.notificationDescriptionText = Wire.Child<Text>(n.windowNotificationDesc, "DescTitle");
		n.notificationDescrioptionDesc = Wire.Child<Text>(n.windowNotificationDesc, "DescText");
		// The badge number sits under a "Badge" child, and the Badge property reads that child's
		// active state to decide between the number and "hidden".
		n.notificationButtonText = Wire.Child<Text>(Wire.Child(root, "Badge"), "Number");
		n.notificationTitle = Wire.Child<Text>(root, "Title").gameObject;
		n.notificationBackButton = Wire.Child<Text>(root, "Back").gameObject;
		n.notificationDescHeaderTitle = Wire.Child<Text>(n.windowNotificationDesc, "Header").gameObject;
		n.notificationDescTitle = Wire.Child<Text>(n.windowNotificationDesc, "Subtitle").gameObject;
		n.maxNotifications = maxNotifications;
		n.notificationHolder = (NormalNotificationHolder)Resources.Load("NormalNotificationHolder");
		root.SetActive(true);
		return n;
	}

	UINotificationItem[] Rows()
	{
		// Passing true includes inactive rows, and sorting on negated local y puts the highest row
		// first; rows at y 0 and -40 come out in that order, so index 0 is the newest.
		return m_notes.notificationItemHolder.GetComponentsInChildren<UINotificationItem>(true)
			.OrderBy(r => -r.GetComponent<RectTransform>().localPosition.y).ToArray();
	}

	string Badge
	{
		// Visibility is read from the badge's parent, so the text may still hold an old number
		// while the badge is hidden.
		get { return m_notes.notificationButtonText.transform.parent.gameObject.activeSelf ? m_notes.notificationButtonText.text : "hidden"; }
	}

	[Fact]
	public void ANotificationShowsInTheListAndOpensItsDescription()
	{
		m_notes = Build(10);
		TestWorld.Step();
		Assert.Equal("Notifications", m_notes.notificationTitle.GetComponent<Text>().text);
		// Before any notification is added the badge is hidden rather than showing zero.
		Assert.Equal("hidden", Badge);

		// A cat runs out of food, as EntityStats reports it.
		UINotifications.Get().AddNotification(NormalNotificationEnum.CAT_LEFT, "Tom", "their fullness level was too low!");
		TestWorld.Step();

		Assert.Equal("1", Badge);
		// The row shows only the title built from the first filler; the second filler appears only
		// in the description text checked below.
		Assert.Equal(new[] { "Tom left the city" }, Rows().Select(r => r.notificationText.text));

		// Clicking a row opens its description, and the badge is hidden afterwards.
		Rows()[0].ClickNotificationItem();

		Assert.True(m_notes.windowNotificationDesc.activeSelf);
		Assert.Equal("Tom left the city", m_notes.notificationDescriptionText.text);
		Assert.Equal("Tom left your city because their fullness level was too low!", m_notes.notificationDescrioptionDesc.text);
		Assert.Equal("hidden", Badge);
	}

	[Fact]
	public void TheListKeepsTheNewestAndTheBadgeStopsAtTheCap()
	{
		// A cap of 2 with four notifications added shows how the oldest entries are dropped.
		m_notes = Build(2);
		string[] cats = { "Ann", "Bob", "Cid", "Dot" };

		foreach (string cat in cats)
		{
			m_notes.AddNotification(NormalNotificationEnum.WIN_FIGHT, cat, "Rex");
		}
		TestWorld.Step();

		// The oldest are dropped at the cap; newest first.
		Assert.Equal(new[] { "Dot won a fight", "Cid won a fight" }, Rows().Select(r => r.notificationText.text));
		// Four notifications were added, but the badge shows the cap of 2, not 4.
		Assert.Equal("2", Badge);
	}

	[Fact]
	public void EnablingAgainShowsTheSavedList()
	{
		m_notes = Build(10);
		// ENEMY_CAT takes no fillers; the save that follows stores the list so that re-enabling
		// can rebuild it.
		m_notes.AddNotification(NormalNotificationEnum.ENEMY_CAT);
		SaveFile.Instance.Save();

		// Turning the object off and on triggers enable-time code again, and the rows are rebuilt
		// from the saved list, not kept from before.
		m_notes.gameObject.SetActive(false);
		m_notes.gameObject.SetActive(true);
		TestWorld.Step();

		Assert.Equal(new[] { "Enemy cats appeared" }, Rows().Select(r => r.notificationText.text));
	}

	[Fact]
	public void ATypeMissingFromTheListIsDropped()
	{
		m_notes = Build(10);
		// RAT_ENTER is removed from the loaded asset's list, so adding that type finds no entry;
		// no row appears and a warning is logged.
		m_notes.notificationHolder.notifications.RemoveAll(n => n.notificationType == NormalNotificationEnum.RAT_ENTER);

		m_notes.AddNotification(NormalNotificationEnum.RAT_ENTER);
		TestWorld.Step();

		Assert.Empty(Rows());
		Assert.Equal("hidden", Badge);
		Assert.Contains(EngineHost.Log, line => line.Contains("without setting up the asset"));
	}

	[Fact]
	public void OpeningTheWindowClearsTheBadgeAndBackReturnsToTheList()
	{
		m_notes = Build(10);
		m_notes.AddNotification(NormalNotificationEnum.NEW_SEGMENT);
		m_notes.AddNotification(NormalNotificationEnum.ENEMY_CAT);
		Assert.Equal("2", Badge);

		// Outside the game context the button does nothing.
		InputManager.AddInputContext(InputContext.OPTIONS);
		// With the OPTIONS context on top, OpenWindow leaves the window closed.
		m_notes.OpenWindow();
		Assert.False(m_notes.notificationWindow.activeSelf);
		InputManager.RemoveInputContext(InputContext.OPTIONS);

		m_notes.OpenWindow();
		Assert.True(m_notes.notificationWindow.activeSelf);
		Assert.Equal("hidden", Badge);
		// While the window is open, new notifications do not raise the badge.
		m_notes.AddNotification(NormalNotificationEnum.RAT_ENTER);
		Assert.Equal("hidden", Badge);

		// An empty filler array suits ENEMY_CAT, whose text needs no fillers.
		m_notes.OpenNotificationDescription(NormalNotificationEnum.ENEMY_CAT, new string[0]);
		Assert.Equal("Enemy cats appeared", m_notes.notificationDescriptionText.text);
		Assert.False(m_notes.windowNotificationItems.activeSelf);
		m_notes.BackButtonFromDesc();
		Assert.True(m_notes.windowNotificationItems.activeSelf);
		Assert.False(m_notes.windowNotificationDesc.activeSelf);

		// A second OpenWindow call while the window is open closes it.
		m_notes.OpenWindow();
		Assert.False(m_notes.notificationWindow.activeSelf);
	}

	[Fact]
	public void ALocaleChangeRewritesTheListAndTheOpenDescription()
	{
		m_notes = Build(10);
		m_notes.AddNotification(NormalNotificationEnum.MATING_SUCCESSFUL, "Ann", "Bob", "Kit");
		m_notes.OpenWindow();
		m_notes.OpenNotificationDescription(NormalNotificationEnum.MATING_SUCCESSFUL, new[] { "Ann", "Bob", "Kit" });

		// The locale changes while a row and its description are showing; after one Step the rows,
		// the open description and the fixed titles all show the new locale.
		L10n.SetLocale("zh");
		TestWorld.Step();

		Assert.Equal(new[] { "Kit出生了" }, Rows().Select(r => r.notificationText.text));
		Assert.Equal("Ann和Bob生了一只小猫，名叫Kit。它会在你的城市里长大。", m_notes.notificationDescrioptionDesc.text);
		Assert.Equal("通知", m_notes.notificationTitle.GetComponent<Text>().text);
		Assert.Equal("说明", m_notes.notificationDescTitle.GetComponent<Text>().text);
	}

	[Fact]
	public void TooFewFillersAreLoggedAndTheRowKeepsItsText()
	{
		m_notes = Build(10);

		// MATING_SUCCESSFUL takes three fillers elsewhere in these tests; with only one,
		// formatting fails, the FormatException is logged, and the row keeps its prefab text.
		m_notes.AddNotification(NormalNotificationEnum.MATING_SUCCESSFUL, "Ann");
		TestWorld.Step();

		Assert.Equal(new[] { "(row)" }, Rows().Select(r => r.notificationText.text));
		Assert.Contains(EngineHost.Log, line => line.Contains("FormatException in UINotificationItem"));
	}
}
