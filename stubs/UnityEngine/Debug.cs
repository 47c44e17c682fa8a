// Stand-in for UnityEngine.Debug (Unity engine, not available here): the log goes to Console.Out, errors
// prefixed "Error: ", so a host or test can capture it with Console.SetOut.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + Text(message)); }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
