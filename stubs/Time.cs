// A plain stand-in for the Unity engine's Time, written for this project.

namespace UnityEngine
{
	/// <summary>Frame time, set by EngineHost.Step: deltaTime is the step scaled by timeScale.</summary>
	public static class Time
	{
		internal static double s_time;

		/// <summary>Scaled seconds since the last Reset.</summary>
		public static float time { get { return (float)s_time; } }

		public static float deltaTime { get; internal set; }

		/// <summary>The step's length before timeScale.</summary>
		public static float unscaledDeltaTime { get; internal set; }

		public static float timeScale { get; set; } = 1f;
	}
}
