using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// One road tile, kept in the save: its world cell, its segment, and what the tile offers cats.
/// gCost, hCost and parent are scratch values of the A* search in AIController; parent is not
/// saved or copied, and neither is catsOntile.
/// </summary>
[System.Serializable]
public class RoadCoords
{
	public Vector2 roadCoords;
	public Vector2 segmentIdentifier;

	public bool unlocked;
	public bool safeSpawn;
	public bool exitPoint;

	public bool hasFood;
	public bool hasSleep;
	public bool hasMating;

	public int catsAllowed;
	// Not saved: a cat put back from the save holds no seek target on its tile, so a saved count
	// would never be released and would keep the tile blocked.
	[XmlIgnore]
	public int catsOntile;

	public int gCost;
	public int hCost;

	[XmlIgnore]
	[System.NonSerialized]
	public RoadCoords parent;

	public int fCost
	{
		get
		{
			return gCost + hCost;
		}
	}
}
