// A plain stand-in for the Unity engine's Touch and TouchPhase, written for this project.

namespace UnityEngine
{
	/// <summary>The stage a touch is in.</summary>
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	/// <summary>One finger on the screen, as the host feeds it (EngineHost.SetTouches).</summary>
	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}
}
