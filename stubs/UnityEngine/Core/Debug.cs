// Stand-in for Unity's Debug: the log goes to the console, which is the stand-in's screen.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>Where the log goes; the console by default.</summary>
		public static Action<string> output = Console.WriteLine;

		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { output(Text(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { output("Warning: " + Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { output("Error: " + Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { output("Exception: " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
		public static void Break() { }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
