/*
 * Declares a static generic helper whose type argument must derive from ScriptableObject.
 */
using UnityEngine;

public static class CustomAssetUtility {
	public static void CreateAsset<t> () where t : ScriptableObject {
	}
}
