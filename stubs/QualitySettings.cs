// A plain stand-in for the Unity engine's QualitySettings, written for this project.

namespace UnityEngine
{
	/// <summary>The current quality level (an index into the project's levels); nothing renders here.</summary>
	public static class QualitySettings
	{
		internal const int DefaultLevel = 3;
		private static int s_level = DefaultLevel;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
		{
			s_level = index;
		}

		public static int GetQualityLevel()
		{
			return s_level;
		}
	}
}
