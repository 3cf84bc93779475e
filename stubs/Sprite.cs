// A plain stand-in for the Unity engine's Sprite, written for this project.
namespace UnityEngine
{
	/// <summary>A 2D image; only its name is kept here.</summary>
	public class Sprite : Object
	{
	}
}
