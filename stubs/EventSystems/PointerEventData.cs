// A plain stand-in for the Unity engine's UnityEngine.EventSystems event data, written for this project.
namespace UnityEngine.EventSystems
{
	/// <summary>Data of a UI event.</summary>
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	/// <summary>Data of a pointer (mouse or touch) event.</summary>
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		/// <summary>Screen position of the pointer.</summary>
		public Vector2 position { get; set; }
	}

	/// <summary>One UI element under the pointer.</summary>
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}
}
