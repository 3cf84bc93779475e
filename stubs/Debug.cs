// A plain stand-in for the Unity engine's Debug and LogType, written for this project.
using System;

namespace UnityEngine
{
	/// <summary>The kind of a log message.</summary>
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	/// <summary>Logging: each message goes to EngineHost.Log, the Application log callback and, with
	/// EngineHost.EchoLog, the console.</summary>
	public static class Debug
	{
		public static void Log(object message) { Write(message, LogType.Log, null); }
		public static void LogWarning(object message) { Write(message, LogType.Warning, null); }
		public static void LogError(object message) { Write(message, LogType.Error, null); }

		/// <summary>An exception the engine caught (in a script callback or coroutine): "Type: message".</summary>
		public static void LogException(Exception exception)
		{
			Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
		}

		private static void Write(object message, LogType type, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			EngineHost.Log.Add(text);
			if (EngineHost.EchoLog)
				Console.WriteLine("[" + type + "] " + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
			Application.LogCallback callback = Application.s_logCallback;
			if (callback == null)
				return;
			try
			{
				callback(text, stackTrace ?? new System.Diagnostics.StackTrace(2, false).ToString(), type);
			}
			catch (Exception e)
			{
				if (EngineHost.EchoLog)
					Console.WriteLine("[log callback failed] " + e);
			}
		}
	}
}
