using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One task of the task list (TaskHolder). The message strings are set from their enums by
/// TaskManager.LoadSavedTaskInfo; the state flags are kept in the save as SerializableTaskData.
/// </summary>
[System.Serializable]
public class Task
{
	public int taskID;
	public string taskName;

	public MessageNames.TASK_MESSAGES taskEnabledMessageEnum;
	public MessageNames.TASK_MESSAGES taskCompletionMessageEnum;
	public string taskEnabledMessage;
	public string taskCompletionMessage;

	public List<Task> requiredTasksComplete = new List<Task>();
	public float scoreReward;
	public bool skipable;
	public Sprite taskImage;

	public bool complete;
	public bool inProgress;
	public bool failed;
	public bool hasNotMetRequirments;
}
