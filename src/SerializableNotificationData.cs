/*
 * A serializable record of one notification's texts, template fillers, reward and type; the
 * constructor stores the fillers array reference without copying it.
 */
using UnityEngine;

[System.Serializable]
public class SerializableNotificationData {
	public string text;
	public string description;
	public string[] templateFillers;
	public float reward;
	public NormalNotificationEnum type;
	public SerializableNotificationData(){
		
	}
	
	public SerializableNotificationData(string text, string desc, string[] templateFillers, float reward, NormalNotificationEnum type){
		this.templateFillers = templateFillers;	
		this.text = text;
		this.description = desc;
		this.reward = reward;
		this.type = type;
	}
}
