// A plain stand-in for the Unity engine's ScriptableObject, written for this project.

namespace UnityEngine
{
	/// <summary>A data asset not attached to a GameObject (Resources.Load builds it from an .asset file).</summary>
	public class ScriptableObject : Object
	{
	}
}
