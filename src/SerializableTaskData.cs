/*
 * A serializable snapshot of one task's ID and state flags; the flags are independent, so nothing
 * here stops several being true at once.
 */
using UnityEngine;

[System.Serializable]
public class SerializableTaskData {
	public int taskID;
	public bool completed;
	public bool failed;
	public bool inProgress;
	public bool hasNotMetRequirments;
	public SerializableTaskData(){
		
	}
	
	public SerializableTaskData(int taskID, bool completed, bool failed, bool inProgress, bool hasNotMetRequirments){	
		this.taskID = taskID;
		this.completed = completed;
		this.failed = failed;
		this.inProgress = inProgress;
		this.hasNotMetRequirments = hasNotMetRequirments;
	}
}
