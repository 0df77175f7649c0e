// Stand-in for the Unity engine's Debug: only the members the game calls.
using System;

namespace UnityEngine
{
	/// <summary>Console logging; the scene-view drawing calls draw nothing, as there is no scene view.</summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine("[Debug] " + message);
		}

		public static void LogWarning(object message)
		{
			Console.Out.WriteLine("[Warning] " + message);
		}

		public static void LogError(object message)
		{
			Console.Out.WriteLine("[Error] " + message);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}
	}
}
