// Stand-in for the Unity engine's QualitySettings: only the members the game calls.
namespace UnityEngine
{
	/// <summary>The graphics quality setting.</summary>
	public sealed class QualitySettings
	{
		private static QualityLevel level = QualityLevel.Good;

		/// <summary>The current quality level; Good at start.</summary>
		public static QualityLevel currentLevel
		{
			get { return level; }
			set { level = value; }
		}
	}
}
