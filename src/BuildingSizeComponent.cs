/*
 * Holds a building's integer x and z size and the rotations it allows.
 */
using UnityEngine;

public class BuildingSizeComponent : MonoBehaviour {
	public bool canRotateQuarter;
	public bool canRotateHalf;
	public int x;
	public int z;
}
