// A plain stand-in for the Unity engine's Application, written for this project.

namespace UnityEngine
{
	/// <summary>The running application: data folder, quitting, the log callback and additive scene loads
	/// over the scenes the host registered (EngineHost.RegisterScene).</summary>
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback s_logCallback;

		/// <summary>EngineHost.PersistentDataPath; the folder is created if missing, as Unity guarantees it exists.</summary>
		public static string persistentDataPath
		{
			get
			{
				System.IO.Directory.CreateDirectory(EngineHost.PersistentDataPath);
				return EngineHost.PersistentDataPath;
			}
		}

		/// <summary>True from LoadLevelAdditive until the scene is built at the end of the frame.</summary>
		public static bool isLoadingLevel { get; internal set; }

		/// <summary>Asks the host to stop (EngineHost.QuitRequested).</summary>
		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}

		/// <summary>Replaces the log callback (null removes it).</summary>
		public static void RegisterLogCallback(LogCallback handler)
		{
			s_logCallback = handler;
		}

		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return EngineHost.HasScene(levelName);
		}

		/// <summary>Builds the registered scene at the end of the current frame.</summary>
		public static void LoadLevelAdditive(string name)
		{
			if (!EngineHost.HasScene(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			isLoadingLevel = true;
			EngineHost.RequestSceneLoad(name);
		}
	}
}
