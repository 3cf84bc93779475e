/*
 * Runs TaskManager against the task list loaded from Resources, with a UITaskWindow built the way
 * the HUD holds it. Tests report progress by broadcasting a task's completion message, passing its
 * name and a completed flag. They then read the tasks in progress, the enable messages collected
 * in m_enabled, the score, and the window's items and labels. BuildScene must run before
 * LoadTasks, which hands the manager saved completed IDs the way the game does once its scenes are
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tasks: TaskManager over the shipped task list (Resources "TaskHolder") and the task window.
/// </summary>
public class TaskTests
{
	/// <summary>
	/// Collects the string of each enable message, in broadcast order, through the listeners the
	/// constructor adds.
	/// </summary>
	readonly List<string> m_enabled = new List<string>();
	TaskManager m_manager;
	UITaskWindow m_window;

	public TaskTests()
	{
		TestWorld.Reset();
		L10n.Init("en");
		// The game parts that wait for a task to be enabled (camera, cats, map, selector, cat window).
		foreach (MessageNames.TASK_MESSAGES message in Enum.GetValues(typeof(MessageNames.TASK_MESSAGES)))
		{
			string name = MessageNames.EnumToString(message);
			if (message.ToString().StartsWith("TASK_E_"))
			{
				Messenger.AddListener(name, () => m_enabled.Add(name));
			}
		}
	}

	/// <summary>The task manager and the task window as the Main and Hud scenes hold them.</summary>
	void BuildScene(int slots)
	{
		// The manager is inactive while its task list and slot count are set; slots caps how many
		// tasks run at once.
		GameObject managerObject = new GameObject("TaskManager");
		managerObject.SetActive(false);
		m_manager = managerObject.AddComponent<TaskManager>();
		m_manager.allTasks = (TaskHolder)Resources.Load("TaskHolder");
		m_manager.maxConcurrentTasks = slots;
		managerObject.SetActive(true);
		m_window = BuildWindow();
		// One frame lets the new components start before any tasks are loaded.
		TestWorld.Step();
	}

	/// <summary>The task window with its item prefab, as the Hud scene holds it (inactive while parent is).</summary>
	internal static UITaskWindow BuildWindow(Transform parent = null)
	{
		// Builds the item prefab with its tick and cross hidden; it is passed to MakePrefab before
		// the window takes it as taskItemPrefab.
		GameObject item = new GameObject("TaskItem");
		item.AddComponent<RectTransform>();
		UITaskItem itemUI = item.AddComponent<UITaskItem>();
		itemUI.taskName = Wire.Child<Text>(item, "Name");
		itemUI.tickObject = Wire.Child(item, "Tick");
		itemUI.crossObject = Wire.Child(item, "Cross");
		itemUI.tickObject.SetActive(false);
		itemUI.crossObject.SetActive(false);
		EngineHost.MakePrefab(item);

		GameObject root = new GameObject("UITaskWindow");
		root.SetActive(false);
		// A null parent leaves the root at the top level; under an inactive parent the window
		// stays inactive after root.SetActive(true).
		root.transform.SetParent(parent, false);
		UITaskWindow w = root.AddComponent<UITaskWindow>();
		w.taskWindow = Wire.Child(root, "Window");
		w.taskWindow.SetActive(false);
		w.windowTaskItems = Wire.Child(w.taskWindow, "Items");
		w.windowTaskDesc = Wire.Child(w.taskWindow, "Description");
		GameObject desc = w.windowTaskDesc;
		w.taskDescName = Wire.Child<Text>(desc, "Name");
		w.taskDescDesc = Wire.Child<Text>(desc, "Text");
		w.taskRewardDesc = Wire.Child<Text>(desc, "Reward");
		w.taskDescTick = Wire.Child(desc, "Tick");
		w.taskDescCross = Wire.Child(desc, "Cross");
		w.taskImage = Wire.Child<Image>(desc, "Image");
		w.taskActiveNumber = Wire.Child<Text>(Wire.Child(root, "Badge"), "Number");
		w.closeButtonText = Wire.Child<Text>(root, "ClosedButton");
		w.tasksTitle = Wire.Child<Text>(root, "Title").gameObject;
		w.activeSubtitle = Wire.Child<Text>(root, "Active").gameObject;
		w.closedSubtitle = Wire.Child<Text>(root, "Closed").gameObject;
		w.backButton = Wire.Child(root, "Back");
		Wire.Child<Text>(w.backButton, "BackLabel");
		GameObject holder = new GameObject("Holder");
		holder.AddComponent<RectTransform>();
		holder.transform.SetParent(w.windowTaskItems.transform, false);
		w.taskItemHolder = holder;
		w.taskItemPrefab = item;
		// One second is 50 frames at 0.02 s; the first test steps 60 frames before checking that
		// the list has moved on.
		w.taskWindowNotificationOnTime = 1f;
		root.SetActive(true);
		return w;
	}

	/// <summary>What GameManager does once the Main and Hud scenes are up.</summary>
	void LoadTasks(params int[] completedIDs)
	{
		// Each ID is marked with the same flag pattern the mate test uses for done tasks; with no
		// IDs the manager starts from the head of the list.
		m_manager.LoadSavedTaskInfo(completedIDs.Select(id => new SerializableTaskData(id, true, false, false, false)).ToList());
	}

	static void Report(string message, bool completed = true)
	{
		// The message name doubles as the event name and as the first argument; passing false
		// reports a failure.
		Messenger<string, bool>.Broadcast(message, message, completed);
	}

	string[] Active()
	{
		// Lists in-progress task names in GetAllTasks order.
		return m_manager.GetAllTasks().Where(t => t.inProgress).Select(t => t.taskName).ToArray();
	}

	Task TaskByID(int id)
	{
		// Single throws if the ID is missing or appears twice.
		return m_manager.GetAllTasks().Single(t => t.taskID == id);
	}

	UITaskItem[] Items()
	{
		// Passing true includes items on inactive objects.
		return m_window.taskItemHolder.GetComponentsInChildren<UITaskItem>(true);
	}

	[Fact]
	public void CompletingTheActiveTaskRewardsItAndStartsTheNext()
	{
		BuildScene(3);
		LoadTasks();
		// With three slots, only the camera-move task is enabled at first, and the badge counts
		// it.
		Assert.Equal(new[] { "TaskEMoveCamera" }, m_enabled);
		Assert.Equal("1", m_window.taskActiveNumber.text);

		m_window.OpenWindow();
		TestWorld.Step();
		Assert.Equal(new[] { "Move the Camera" }, Items().Select(i => i.taskName.text));
		// While the window is open, the badge is hidden.
		Assert.False(m_window.taskActiveNumber.transform.parent.gameObject.activeSelf);

		// The camera reports its first move.
		Report("TaskCMoveCamera");

		// A first completion pays 5 points and enables the next task at once. The finished item
		// shows its tick, and the closed count becomes 1.
		Assert.Equal(5, ScoreManager.GetScore());
		Assert.Equal(new[] { "TaskEMoveCamera", "TaskERotateCamera" }, m_enabled);
		Assert.True(Items().Single().tickObject.activeSelf);
		Assert.Equal("Closed (1)", m_window.closeButtonText.text);
		TestWorld.Step(60);
		Assert.Equal(new[] { "Rotate the Camera" }, Items().Select(i => i.taskName.text));
		Assert.DoesNotContain(EngineHost.Log, line => line.Contains("Exception:"));
	}

	[Fact]
	public void RequirementsAndFreeSlotsDecideWhichTasksRun()
	{
		BuildScene(3);
		LoadTasks();
		List<string> steps = new List<string>();

		// Each step records the running tasks after one report. Rotate unlocks two tasks, and
		// ClickCat unlocks two more, which fills all three slots. MapCamera's end frees a slot,
		// and Feed's end leaves only two running.
		foreach (string message in new[] { "TaskCMoveCamera", "TaskCRotateCamera", "TaskCClickCat", "TaskCMapCamera", "TaskCFeed", "TaskCSleep" })
		{
			Report(message);
			steps.Add(string.Join(" ", Active()));
		}

		Assert.Equal(new[]
		{
			"TaskRotateCamera",
			"TaskClickCat TaskMapCamera",
			// Three slots: Sleep waits for one.
			"TaskMapCamera TaskOpenStatMenu TaskFeed",
			"TaskOpenStatMenu TaskFeed TaskSleep",
			// Mate needs Sleep done as well.
			"TaskOpenStatMenu TaskSleep",
			"TaskOpenStatMenu TaskMate",
		}, steps);
	}

	[Fact]
	public void AFailedTaskKeepsTheTasksNeedingItWaiting()
	{
		BuildScene(3);
		LoadTasks(1);

		// Failing Rotate closes it without the completion its dependants need, so none start.
		Report("TaskCRotateCamera", false);

		Assert.Empty(Active());
	}

	[Fact]
	public void ARepeatedCompletionMessageIsIgnored()
	{
		BuildScene(3);
		LoadTasks();

		// A second identical report must not pay again: the score stays 5, not 10.
		Report("TaskCMoveCamera");
		Report("TaskCMoveCamera");

		Assert.Equal(5, ScoreManager.GetScore());
		Assert.Equal(new[] { "TaskRotateCamera" }, Active());
	}

	[Fact]
	public void TheMateTaskGrantsASegmentUnlockToken()
	{
		// The unlock manager and the message dialog are built before the scene so they exist when
		// the mate task pays out. The dialog starts inactive so the test can check that it gets
		// shown.
		SegmentUnlockManager unlocks = new GameObject("SegmentUnlockManager").AddComponent<SegmentUnlockManager>();
		GameObject dialogObject = new GameObject("InGameMessage");
		UIGloabalMessaging dialog = dialogObject.AddComponent<UIGloabalMessaging>();
		dialog.titleText = Wire.Child<Text>(dialogObject, "Title");
		dialog.messageText = Wire.Child<Text>(dialogObject, "Message");
		dialog.positiveButton = Wire.Child(dialogObject, "Positive");
		dialog.positiveButtonText = Wire.Child<Text>(dialog.positiveButton, "Label");
		dialog.negativeButton = Wire.Child(dialogObject, "Negative");
		dialog.negativeButtonText = Wire.Child<Text>(dialog.negativeButton, "Label");
		dialogObject.SetActive(false);
		GameObject messages = new GameObject("GlobalMessageManager");
		messages.SetActive(false);
		messages.AddComponent<GlobalMessageManager>().m_inGameGlobalMessagingUI = dialog;
		messages.SetActive(true);
		BuildScene(3);
		// A saved city where everything before the kitten is done and the mate task runs.
		List<SerializableTaskData> saved = Enumerable.Range(1, 7).Select(id => new SerializableTaskData(id, true, false, false, false)).ToList();
		// ID 8 is saved with a different flag pattern, the one that leaves it running.
		saved.Add(new SerializableTaskData(8, false, false, true, false));
		m_manager.LoadSavedTaskInfo(saved);
		Assert.Equal(new[] { "TaskMate" }, Active());

		// The parents' AI reports the kitten.
		Report("TaskCMate");

		Assert.Equal(1, unlocks.GetSegmentsToUnlock());
		// The score starts at 0, so the 20 is the mate task's reward alone, and the dialog text
		// ends with it.
		Assert.Equal(20, ScoreManager.GetScore());
		Assert.True(dialogObject.activeSelf);
		Assert.Equal("New City Block", dialog.titleText.text);
		Assert.EndsWith("Score: 20.", dialog.messageText.text);
		Assert.False(dialog.negativeButton.activeSelf);
		Assert.Equal(new[] { "TaskFight", "TaskCatNumber", "Task3rdSegment" }, Active());
	}

	[Fact]
	public void OnlyARunningSkippableTaskCanBeSkipped()
	{
		BuildScene(3);
		LoadTasks(1, 2, 3);
		Assert.Equal(new[] { "TaskMapCamera", "TaskOpenStatMenu", "TaskFeed" }, Active());

		Assert.False(m_manager.SkipActiveTask(6)); // Feed is not skippable
		Assert.False(m_manager.SkipActiveTask(8)); // Mate is not running
		Assert.True(m_manager.SkipActiveTask(4));
		Assert.False(m_manager.SkipActiveTask(4));

		Assert.True(TaskByID(4).complete);
		// Skipping marks the task complete but pays nothing.
		Assert.Equal(0, ScoreManager.GetScore());
		// Sleep takes the slot that the skipped task freed.
		Assert.Equal(new[] { "TaskOpenStatMenu", "TaskFeed", "TaskSleep" }, Active());
	}

	[Fact]
	public void TheWindowListsClosedTasksAndDescribesThemInTheCurrentLocale()
	{
		BuildScene(3);
		LoadTasks();
		Report("TaskCMoveCamera");
		Report("TaskCRotateCamera");
		// Two completions and one failure close three tasks.
		Report("TaskCMapCamera", false);
		Assert.Equal("Closed (3)", m_window.closeButtonText.text);
		m_window.OpenWindow();

		// Passing false shows the closed list, and the button label drops its count while that
		// list is shown.
		m_window.SetTasksOpenClosed(false);
		TestWorld.Step();

		Assert.Equal("Closed", m_window.closeButtonText.text);
		// Items are ordered by task ID so the check does not depend on their order under the
		// holder.
		UITaskItem[] closed = Items().OrderBy(i => i.GetTaskID()).ToArray();
		Assert.Equal(new[] { "Move the Camera", "Rotate the Camera", "Map View" }, closed.Select(i => i.taskName.text));
		Assert.Equal(new[] { true, true, false }, closed.Select(i => i.tickObject.activeSelf));
		Assert.Equal(new[] { false, false, true }, closed.Select(i => i.crossObject.activeSelf));

		closed[0].ClickTaskItem();
		Assert.True(m_window.windowTaskDesc.activeSelf);
		Assert.Equal("Task: Move the Camera", m_window.taskDescName.text);
		Assert.Equal("Drag on the screen to move the camera around the city.", m_window.taskDescDesc.text);
		Assert.Equal("Done! You earned 5 points.", m_window.taskRewardDesc.text);
		Assert.True(m_window.taskDescTick.activeSelf);
		Assert.Equal("TaskMoveCamera", m_window.taskImage.sprite.name);

		// Switching locale is expected to rewrite the open description and the window title
		// without reopening anything.
		L10n.SetLocale("bg");
		Assert.Equal("Задача: Премести камерата", m_window.taskDescName.text);
		Assert.Equal("Задачи", m_window.tasksTitle.GetComponent<Text>().text);

		m_window.BackButtonFromTaskDesc();
		m_window.SetTasksOpenClosed(true);
		TestWorld.Step();
		Assert.False(m_window.windowTaskDesc.activeSelf);
		// Back in the open list, the lowest-ID running item is described with the in-progress
		// reward text in the new locale.
		UITaskItem running = Items().OrderBy(i => i.GetTaskID()).First();
		running.ClickTaskItem();
		Assert.Equal("Задача: Избери котка", m_window.taskDescName.text);
		Assert.Equal("В процес. Награда: 5 точки.", m_window.taskRewardDesc.text);
	}
}
