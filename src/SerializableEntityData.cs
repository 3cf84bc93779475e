/*
 * A record of one entity's stats, position and flags for serialization. The parameterless
 * constructor lets serializers create it, and the full constructor converts the Vector3 into a
 * SerializableVector3.
 */
using UnityEngine;

[System.Serializable]
public class SerializableEntityData {
	public EntityStatItem stats;
	public SerializableVector3 position;
	public bool isEnemyCat;
	public bool isEnemy;
	public bool isKitten;
	public float parentKittenCooldown;
	public SerializableEntityData(){
		
	}

	public SerializableEntityData(EntityStatItem stats, Vector3 position, float parentKittenCooldown, bool isEnemyCat, bool isEnemy, bool isKitten){
		this.stats = stats;
		this.position = new SerializableVector3(position);
		this.isEnemyCat = isEnemyCat;
		this.isEnemy = isEnemy;
		this.isKitten = isKitten;
		this.parentKittenCooldown = parentKittenCooldown;
	}
}
