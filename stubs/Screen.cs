// A plain stand-in for the Unity engine's Screen, written for this project.

namespace UnityEngine
{
	/// <summary>The screen size in pixels; the host may set it (default 1280 x 720).</summary>
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}
}
