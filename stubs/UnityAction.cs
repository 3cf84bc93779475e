// A plain stand-in for the Unity engine's UnityEngine.Events.UnityAction delegates, written for this project.
namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);
}
