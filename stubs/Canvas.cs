// A plain stand-in for the Unity engine's Canvas, written for this project.
namespace UnityEngine
{
	/// <summary>The root of a UI; nothing is drawn here.</summary>
	public class Canvas : Behaviour
	{
	}
}
