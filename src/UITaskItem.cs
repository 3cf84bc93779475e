/*
 * One row in the task list. Init copies the task's id and owning window, shows the localized task
 * name, and sets the tick or cross. A click asks the owning window to open that task's
 * description.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskItem : UICore
{
    public Text taskName;
    public GameObject tickObject;
    public GameObject crossObject;

    private Task m_task;
    private UITaskWindow m_taskWindow;
    private int m_taskID;

    public int GetTaskID()
    {
        return m_taskID;
    }

    public void Init(Task task, UITaskWindow taskWindow)
    {
        m_task = task;
        m_taskID = task.taskID;
        m_taskWindow = taskWindow;

        SetTaskText(task.taskName);
        SetState(m_task.complete, m_task.inProgress);
    }

    private void SetTaskText(string name)
    {
        // The Key of the localized pair is the display name; UITaskWindow uses the Value as the
        // description.
        taskName.text = L10n.GetTask(name).Key;
    }

    public void SetState(bool complete, bool inProgress = false)
    {
        // When inProgress is true, neither icon is changed.
        if (!inProgress)
        {
            if (complete)
            {
                tickObject.SetActive(true);
                crossObject.SetActive(false);
            }
            else
            {
                crossObject.SetActive(true);
                tickObject.SetActive(false);
            }
        }
    }

    public void ClickTaskItem()
    {
        m_taskWindow.OpenTaskDescription(m_task);
    }
}
