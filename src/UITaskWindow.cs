using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UITaskWindow : UICore
{
    public GameObject taskWindow;

    public GameObject windowTaskItems;
    public GameObject windowTaskDesc;

    public Text taskDescName;
    public Text taskDescDesc;
    public Text taskActiveNumber;
    public Text taskRewardDesc;
    public Text closeButtonText;

    public GameObject taskDescTick;
    public GameObject taskDescCross;

    public GameObject taskItemPrefab;
    public GameObject taskItemHolder;

    public float notificationOnTime;
    public float taskWindowNotificationOnTime;

    public Image taskImage;

    /**
     * Translatable elements
     */
    public GameObject tasksTitle;
    public GameObject activeSubtitle;
    public GameObject closedSubtitle;
    public GameObject backButton;//updated in LoadMenuText

    private bool m_taskWindowNotificationOn = false;
    private bool m_taskDescWindowOpen = false;
    private bool m_showActiveTasks = false;
    private TaskManager m_taskManager;

    private float m_currentTaskWindowNotificationTime;
    /// <summary>
    /// Holds the taskID of the open description so state changes can refresh it; 0 means no
    /// description is open.
    /// </summary>
    private int m_taskDescID = 0; // 0 being no task, used to unlock the task description and send it to the tick or cross task

    private List<GameObject> m_taskItems = new List<GameObject>();
    private int m_currentActiveTasksNeedingAttention = 0;
    private int m_currentClosedTasksNeedingAttention = 0;

    //this is saved in case the locale changes
    private Task m_lastTaskOpened = null;

    void OnEnable()
    {
        m_taskManager = TaskManager.Get();

        Messenger<Task, bool>.AddListener("TaskRequirementsMet", UpdateTaskItem);
        Messenger<int, bool>.AddListener("UpdateTaskText", TaskAttentionAdd);
        Messenger.AddListener("LocaleChanged", LoadMenuText);

        // The window always starts on the active-tasks list when enabled.
        m_showActiveTasks = true;
    }

    void OnDisable()
    {
        Messenger<Task, bool>.RemoveListener("TaskRequirementsMet", UpdateTaskItem);
        Messenger<int, bool>.RemoveListener("UpdateTaskText", TaskAttentionAdd);
        Messenger.RemoveListener("LocaleChanged", LoadMenuText);
    }
    public override void OpenWindow()
    {
        // The window only toggles during gameplay input, not while another menu owns input.
        if (InputManager.GetCurrentContext() != InputContext.GAME) return;

        LoadMenuText();// must be first
        if (taskWindow.activeSelf)
        {
            // If the tasks window is open, then turn it off
            taskWindow.SetActive(false);

            // turn off focus on the task desc
            m_taskDescID = 0;

            windowTaskItems.SetActive(true);
            windowTaskDesc.SetActive(false);
            m_taskDescWindowOpen = false;

            // allow the screen to move behind the window
            gameObject.tag = "UIElementIgnoreCheck";

            UpdateTaskText();
        }
        else
        {
            RefreshUITasks();

            // Dont allow the screen to move behind the window
            gameObject.tag = "Untagged";

            // Otherwise Turn it on
            taskWindow.SetActive(true);

            // Opening the window clears the count of active tasks needing attention; closed ones
            // clear only when that tab is viewed.
            m_currentActiveTasksNeedingAttention = 0;
            UpdateTaskText();
        }
    }


    // called when a task's state changes (if the player is looking at the screen then it will update the text/results)
    private void UpdateTaskItem(Task task, bool completed)
    {
        if (taskWindow.activeSelf)
        {
            // Check if the task desc window is open
            if (!m_taskDescWindowOpen)
            {
                // Find the correct task to update
                // Flick the cross to see tick
                foreach (GameObject taskItem in m_taskItems)
                {
                    UITaskItem uiTaskItem = taskItem.GetComponent<UITaskItem>();
                    if (uiTaskItem.GetTaskID() == task.taskID)
                    {
                        // Toggle the state
                        uiTaskItem.SetState(completed, false);
                        // The list is rebuilt after taskWindowNotificationOnTime seconds, so the
                        // changed tick or cross stays visible until a finished task drops off the
                        // active list.
                        m_taskWindowNotificationOn = true;
                        m_currentTaskWindowNotificationTime = taskWindowNotificationOnTime;
                    }
                }
            }
            else
            {
                // if its the currently selected task from the task desc, update it here too
                if (task.taskID == m_taskDescID)
                {
                    taskDescCross.SetActive(task.failed);
                    taskDescTick.SetActive(task.complete);
                }
            }
        }
    }


    void Update()
    {
        // Update notification times for opening windows with changed elements in
        if (m_taskWindowNotificationOn)
        {
            m_currentTaskWindowNotificationTime -= Time.deltaTime;
            if (m_currentTaskWindowNotificationTime < 0)
            {
                RefreshUITasks();
                m_taskWindowNotificationOn = false;
            }
        }
    }


    private void TaskAttentionAdd(int totalActiveTasks, bool newTaskAttention)
    {
        if (newTaskAttention)
        {
            // The first argument is added to the badge count, so a value of 2 adds two tasks
            // needing attention.
            m_currentActiveTasksNeedingAttention += totalActiveTasks;
        }
        else
        {
            m_currentClosedTasksNeedingAttention += totalActiveTasks;
        }

        UpdateTaskText(); // if nothing is needing attention then the number is hidden
    }

    // update the number and text attached to it
    private void UpdateTaskText()
    {
        // Update the number for new task
        if (m_currentActiveTasksNeedingAttention != 0 || m_currentClosedTasksNeedingAttention != 0)
        {
            // The badge is the number's parent object, so hiding it hides the number and its
            // background together.
            taskActiveNumber.transform.parent.gameObject.SetActive(true);
            taskActiveNumber.text = (m_currentActiveTasksNeedingAttention + m_currentClosedTasksNeedingAttention).ToString();
        }
        else
        {
            taskActiveNumber.transform.parent.gameObject.SetActive(false);
        }

        // change subtitle to indicate there are closed tasks
        if (m_currentClosedTasksNeedingAttention != 0)
        {
            closeButtonText.text = L10n.Get(L10n.LocaleSection.Hud, "ClosedSubtitleWithValue", m_currentClosedTasksNeedingAttention.ToString());
        }
        else
        {
            closeButtonText.text = L10n.Get(L10n.LocaleSection.Hud, "ClosedSubtitle");
        }
    }

    // refresh all the task items based on the active and completed tasks
    private void RefreshUITasks()
    {
        // delete the current tasks items
        for (int i = 0; i < m_taskItems.Count; i++)
        {
            // Items are destroyed and rebuilt on every refresh; m_taskItems must only hold objects
            // made here.
            Destroy(m_taskItems[i]);
        }

        m_taskItems.Clear();

        List<Task> activeTasks = m_taskManager.GetAllTasks();
        int taskCount = 0;
        for (int i = 0; i < activeTasks.Count; i++)
        {
            if (m_showActiveTasks)
            {
                // Active list: in progress and neither complete nor failed. Closed list: not in
                // progress and either complete or failed.
                if (activeTasks[i].inProgress && !activeTasks[i].complete && !activeTasks[i].failed)
                {
                    GameObject taskItem = Instantiate(taskItemPrefab) as GameObject;
                    taskItem.transform.SetParent(taskItemHolder.transform, false);
                    taskItem.GetComponent<UITaskItem>().Init(activeTasks[i], this);
                    // position it correctly
                    taskItem.GetComponent<RectTransform>().localPosition = new Vector3(0, ((25 + (50 * taskCount)) * -1), 0);
                    m_taskItems.Add(taskItem);
                    taskCount++;
                }
            }
            else
            {
                if (!activeTasks[i].inProgress)
                {
                    if (activeTasks[i].complete || activeTasks[i].failed)
                    {
                        GameObject taskItem = Instantiate(taskItemPrefab) as GameObject;
                        taskItem.transform.SetParent(taskItemHolder.transform, false);
                        taskItem.GetComponent<UITaskItem>().Init(activeTasks[i], this);
                        // position it correctly
                        taskItem.GetComponent<RectTransform>().localPosition = new Vector3(0, ((25 + (50 * taskCount)) * -1), 0);
                        m_taskItems.Add(taskItem);
                        taskCount++;
                    }
                }
            }
        }

        // Make the holder host the right amount of task items
        RectTransform taskHolderRecTransform = taskItemHolder.GetComponent<RectTransform>();
        // The holder grows by 70 per item, more than the 50 spacing, leaving spare scroll room;
        // with 4 items the height is 280.
        taskHolderRecTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (70 * taskCount));
    }

    // Show the description of the given task to the user
    public void OpenTaskDescription(Task task)
    {
        // Key is the localised task name and Value its description.
        KeyValuePair<string, string> taskObj = L10n.GetTask(task.taskName);
        m_lastTaskOpened = task;

        m_taskDescWindowOpen = true;

        m_taskDescID = task.taskID;
        taskDescName.text = L10n.Get(L10n.LocaleSection.Hud, "TaskName", taskObj.Key);
        taskDescCross.SetActive(task.failed);
        taskDescTick.SetActive(task.complete);
        taskDescDesc.text = taskObj.Value;
        if (task.complete)
        {
            taskRewardDesc.text = L10n.Get(L10n.LocaleSection.Hud, "CompletedTaskMessage", task.scoreReward.ToString());
        }
        else if (task.failed)
        {
            taskRewardDesc.text = L10n.Get(L10n.LocaleSection.Hud, "FailedTaskMessage");
        }
        else
        {
            taskRewardDesc.text = L10n.Get(L10n.LocaleSection.Hud, "InProgressTaskMessage", task.scoreReward.ToString());
        }

        windowTaskItems.SetActive(false);
        windowTaskDesc.SetActive(true);

        // When a task has no image, the previous task's sprite stays on screen.
        if (task.taskImage != null)
        {
            taskImage.sprite = task.taskImage;
        }
    }


    public void BackButtonFromTaskDesc()
    {
        m_taskDescWindowOpen = false;
        m_taskDescID = 0;

        windowTaskItems.SetActive(true);
        windowTaskDesc.SetActive(false);

        // The task descriptiion was open, so no task item changes were made, re do this here
        RefreshUITasks();
    }

    public void SetTasksOpenClosed(bool open)
    {
        if(!open)
        {
            m_currentClosedTasksNeedingAttention = 0;
            UpdateTaskText();
        }
        m_showActiveTasks = open;
        RefreshUITasks();
    }

    private void LoadMenuText()
    {
        RefreshUITasks();
        // Rebuilding the open description on a locale change re-translates it; m_lastTaskOpened is
        // only set once a description has been opened.
        if(m_taskDescWindowOpen)
        {
            OpenTaskDescription(m_lastTaskOpened);
        }

        tasksTitle.GetComponent<Text>().text = L10n.Get(L10n.LocaleSection.Hud, "TasksTitle");
        backButton.GetComponentsInChildren<Text>(true)[0].text = L10n.Get(L10n.LocaleSection.Hud, "BackButton");
        activeSubtitle.GetComponent<Text>().text = L10n.Get(L10n.LocaleSection.Hud, "ActiveSubtitle");
        closedSubtitle.GetComponent<Text>().text = L10n.Get(L10n.LocaleSection.Hud, "ClosedSubtitle");
    }
}
