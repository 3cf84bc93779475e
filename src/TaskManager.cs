using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Keeps up to maxConcurrentTasks tasks active, listens for their completion messages, and
/// activates further tasks once their required tasks are done.
/// </summary>
public class TaskManager : MonoBehaviour {

    public TaskHolder allTasks;
    public int maxConcurrentTasks;
    
    private List<Task> m_currentActiveTasks = new List<Task>();

    private static TaskManager m_instance;

    private void OnEnable()
    {
        m_instance = this;
    }

    /// <summary>
    /// Removes the message event listeners of the tasks that were started
    /// </summary>
    private void OnDisable()
    {
        // A finished task keeps its listener, which ignores later reports of it (each cat sends
        // its own), so every task that was started is released here, not only the active ones.
        foreach (Task task in allTasks.tasks)
	    {
            if (task.inProgress || task.complete || task.failed)
                Messenger<string, bool>.RemoveListener(task.taskCompletionMessage, TaskCompletionHandler);
	    }
    }

    /// <summary>
    /// Gets the current instance (used to call from outside)
    /// </summary>
    /// <returns>The instance.</returns>
    public static TaskManager Get()
    {
        return m_instance;
    }

    /// <summary>
    /// Gets all tasks.
    /// </summary>
    /// <returns>The all tasks.</returns>
    public List<Task> GetAllTasks()
    {
        return allTasks.tasks;
    }

    /// <summary>
    /// Gets the saved task information as well as continues the startup of the manager
    /// </summary>
    /// <param name="savedTaskData">Saved task data.</param>
    public void LoadSavedTaskInfo(List<SerializableTaskData> savedTaskData)
    {
        //reset all the bools in case of a reload for some reason
        foreach (Task task in allTasks.tasks)
        {
            // Flags are cleared before the saved data is applied, so tasks missing from the save
            // start fresh.
            task.complete = false;
            task.inProgress = false;
            task.failed = false;
            // Message names are rebuilt from their enums every load, because listeners are keyed
            // by these strings.
            task.taskEnabledMessage = MessageNames.EnumToString(task.taskEnabledMessageEnum);
            task.taskCompletionMessage = MessageNames.EnumToString(task.taskCompletionMessageEnum);
        }


        //go through the save file and match
        foreach (SerializableTaskData data in savedTaskData)
        {
           //search for a unique id in task data
            foreach (Task Task in allTasks.tasks)
            {
                // Each saved entry is matched by taskID; if an ID appears twice, the last match
                // wins.
                if(data.taskID == Task.taskID)
                {
                    Task.complete = data.completed;
                    Task.inProgress = data.inProgress;
                    Task.failed = data.failed;
                    Task.hasNotMetRequirments = data.hasNotMetRequirments;
                }
            }
        }

        //continue on from the init function where the listeners and the manager are all wired up 
        Init();

        // Counts only tasks that were in progress in the save, not those newly activated by Init.
        int amount = 0;

        foreach (Task Task in allTasks.tasks)
        {
            if(Task.inProgress == true && Task.complete == false && Task.failed == false)
            {
              amount++;
            }
        }

        //broadcast the new task has come
        SendAttentionIncrease(amount, true);
    }


    /// <summary>
    /// Sends the attention increase, usually for new tasks
    /// </summary>
    /// <param name="value">Value.</param>
    private void SendAttentionIncrease(int value = 1, bool newTask = true)
    {
        Messenger<int, bool>.Broadcast("UpdateTaskText", value, newTask);
    }

    /// <summary>
    /// Called in loadsave data, when the player enters the game or when new game
    /// Update UI, no need to call in update
    /// </summary>
    private void Init()
    {
        foreach (Task Task in allTasks.tasks)
        {
            // Saved in-progress tasks are added first and can push the active count above
            // maxConcurrentTasks.
            if (Task.inProgress == true && Task.complete == false && Task.failed == false)
            {
                m_currentActiveTasks.Add(Task);
                Debug.Log("[TASK MANAGER] - Added saved task + " + Task.taskName + " to current active list");
            }
        }
        //go through all the tasks
        foreach (Task Task in allTasks.tasks)
        {
            //if active toal is not maxed out, and is not complete or in progress
            if (m_currentActiveTasks.Count < maxConcurrentTasks && Task.inProgress == false && Task.complete == false && Task.failed == false)
            {
                //check requirments are all done
                if (HasTaskMetRequirements(Task))
                {
                    Task.inProgress = true;
                    m_currentActiveTasks.Add(Task);
                    Debug.Log("[TASK MANAGER] - Added task + " + Task.taskName + " to current active list");
                }
                else //flag that the task has not met the right requirments
                {
                    Task.hasNotMetRequirments = true;
                    Debug.Log("[TASK MANAGER] - Task + " + Task.taskName + " skipped over in add due to requirments not being met");
                }
            }
        }

         //loop through m_currentActiveTasks
        foreach (Task Task in m_currentActiveTasks)
        {
            Debug.Log(Task.taskCompletionMessage);
            //add listeners
            Messenger<string, bool>.AddListener(Task.taskCompletionMessage, TaskCompletionHandler);
            // The enabled message is broadcast for restored tasks as well, not only for new ones.
            Messenger.Broadcast(Task.taskEnabledMessage);
        }
    }

    /// <summary>
    /// Whether all the required tasks to become active in the game is completed in the tasks required list
    /// </summary>
    /// <returns><c>true</c>, if task met requirements was hased, <c>false</c> otherwise.</returns>
    /// <param name="task">Task.</param>
    private bool HasTaskMetRequirements(Task task)
    {
        //loop thronw other tasks
        foreach (Task requiredTask in task.requiredTasksComplete)
        {
            foreach(Task otherTask in allTasks.tasks)
            {
                if(requiredTask.taskID == otherTask.taskID)
                {
                    //check whether its not done yet
                    if (otherTask.complete == false)
                        return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Generic task complete handler which is linked to activeTasks
    /// </summary>
    /// <param name="messageName">Message name.</param>
    /// <param name="completed">If set to <c>true</c> completed.</param>
    private void TaskCompletionHandler(string messageName, bool completed)
    {
        Task tbRemoved = null;

        //get the calling task from the list first
        foreach(Task task in allTasks.tasks)
        {
            // Only the first matching task still in progress is resolved; a task already finished
            // ignores repeated messages.
            if(task.taskCompletionMessage == messageName && task.inProgress == true && task.failed == false && task.complete == false)
            {
                task.inProgress = false;

                if (completed == true)
                {
                    task.complete = true;
                }
                else
                    task.failed = true;


                //broadcast the result
                Messenger<Task, bool>.Broadcast("TaskRequirementsMet", task, task.complete);
                // Rewards are applied before the task leaves the active list and new tasks are
                // added.
                ActionOnTaskCompletion(task);
                tbRemoved = task;
                Debug.Log("[TASK MANAGER] - Task " + task.taskName + " completed");
                SendAttentionIncrease(1, false);
                break;
            }

        }
        //remove the task from the active list
        m_currentActiveTasks.Remove(tbRemoved);
        AddNewActiveTask();

    }

    /// <summary>
    /// Actions the on task completion. Used for things like score additions
    /// </summary>
    private void ActionOnTaskCompletion(Task task)
    {
        //add the score
        if (task.scoreReward > 0f)
        {
            // A fractional reward is truncated; for example, 2.9 becomes 2 points.
            ScoreManager.UpdateScore(ScoringEvents.TASK_COMPLETE, (int)task.scoreReward);
        }

        switch (task.taskCompletionMessageEnum)
        {
            //main quest 1
            case MessageNames.TASK_MESSAGES.TASK_C_MATE:
                SegmentUnlockManager.Get().UnlockNewSegment(1);
                // The message shows the total score, not the spendable score.
                GlobalMessageManager.Get().SendInGameGlobalMessage(L10n.Get(L10n.LocaleSection.GlobalMessages, "SegmentUnlockTokenTitle"),
                    L10n.Get(L10n.LocaleSection.GlobalMessages, "SegmentUnlockTokenMessage", new string[] { ScoreManager.GetScore().ToString() }),
                    L10n.Get(L10n.LocaleSection.GlobalMessages, "ThanksButton"), string.Empty, null, null);
                break;
            default: break;
        }
    }

    /// <summary>
    /// Add new active tasks whenever the active task updates - called at the end of task complete handler
    /// </summary>
    private void AddNewActiveTask()
    {
        foreach (Task Task in allTasks.tasks)
        {
            // Checks the slot count for each task, so several tasks can fill freed slots in one
            // pass.
            if (m_currentActiveTasks.Count < maxConcurrentTasks && Task.inProgress == false && Task.complete == false && Task.failed == false)
            {
                if (HasTaskMetRequirements(Task))
                {
                    Task.inProgress = true;
                    Task.hasNotMetRequirments = false;
                    m_currentActiveTasks.Add(Task);
                    Messenger<string, bool>.AddListener(Task.taskCompletionMessage, TaskCompletionHandler);
                    Messenger.Broadcast(Task.taskEnabledMessage);
                    Debug.Log("[TASK MANAGER] - Added task + " + Task.taskName + " to current active list");
                    SendAttentionIncrease(1, true);
                }
                else
                    Task.hasNotMetRequirments = true;
            }
        }
    }

    /// <summary>
    /// Skips the active task.
    /// </summary>
    /// <param name="taskID">Task I.</param>
    public bool SkipActiveTask(int taskID)
    {
        Task tbRemoved = null;
            //get the first one that satifies
        foreach(Task task in allTasks.tasks)
        {
            // Only a skippable task in progress can be skipped; it counts as complete but grants
            // no reward and sends no completion broadcast.
            if(task.taskID == taskID && task.skipable == true && task.inProgress == true && task.failed == false && task.complete == false)
            {
                //mark as done
                task.inProgress = false;
                task.complete = true;
                tbRemoved = task;
                break;
            }
        }

        //if task was found
        if (tbRemoved != null)
        {
            //remove active task from current list
            m_currentActiveTasks.Remove(tbRemoved);
            //last is to add new task in
            AddNewActiveTask();
            return true;
        }

        return false;
    }

}
