// Stand-in for the Unity engine's Time: driven by the frame loop at a fixed step.
namespace UnityEngine
{
	public static class Time
	{
		internal static float step = 0.02f;
		internal static float levelLoadTime;
		private static float scale = 1f;
		private static double realtime;

		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup
		{
			get { return (float)realtime; }
		}
		public static int frameCount { get; internal set; }

		public static float timeSinceLevelLoad
		{
			get { return time - levelLoadTime; }
		}

		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}

		/// <summary>Advances one frame.</summary>
		internal static void Advance()
		{
			frameCount++;
			realtime += step;
			deltaTime = step * scale;
			time += deltaTime;
		}
	}
}
