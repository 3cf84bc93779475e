/*
 * Gives a building's stat passives to any collider carrying EntityStats while it is inside the
 * trigger, and removes them when it leaves. BuildingStatItems pairs each passive type with its
 * modifier and is serializable, so the list can be edited in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BuildingStatItems
{
    public BuildingPassive passiveType;
    public float passiveModifier;
}
public class BuildingController : MonoBehaviour {
    public BuildingType buildingType;
    public int catCapacity;
    public List<BuildingStatItems> buildingPassives = new List<BuildingStatItems>();

	private void OnTriggerEnter(Collider col)
    {
        EntityStats cat = col.GetComponent<EntityStats>();
        if (cat != null)
        {
            cat.AddPassives(buildingPassives);
        }
    }
    private void OnTriggerExit(Collider col)
    {
        EntityStats cat = col.GetComponent<EntityStats>();
        if (cat != null)
        {
            cat.RemovePassives(buildingPassives);
        }
    }
}
