using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The asset holding every task of the game (TaskManager.allTasks).
/// </summary>
public class TaskHolder : ScriptableObject
{
	public List<Task> tasks = new List<Task>();
}
