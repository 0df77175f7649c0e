// Stand-in for the Unity engine's Random: only the members the game calls.
using System;

namespace UnityEngine
{
	/// <summary>Random numbers from one shared generator.</summary>
	public static class Random
	{
		private static readonly System.Random generator = new System.Random();

		/// <summary>An int from min up to but not including max.</summary>
		public static int Range(int min, int max)
		{
			return generator.Next(min, max);
		}

		/// <summary>A float from min to max, both included.</summary>
		public static float Range(float min, float max)
		{
			float t = generator.Next(0x1000001) / (float)0x1000000;
			return min + (max - min) * t;
		}

		[Obsolete("Use Random.Range instead")]
		public static int RandomRange(int min, int max)
		{
			return Range(min, max);
		}

		[Obsolete("Use Random.Range instead")]
		public static float RandomRange(float min, float max)
		{
			return Range(min, max);
		}
	}
}
