// Stand-in for Unity's Debug: the log goes to the console, which is the stand-in's screen.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>Where the log goes; the console by default.</summary>
		public static Action<string> output = Console.WriteLine;

		public static void Log(object message) { output(Text(message)); }
		public static void LogWarning(object message) { output("Warning: " + Text(message)); }
		public static void LogError(object message) { output("Error: " + Text(message)); }
		public static void LogException(Exception exception) { output("Exception: " + exception); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
