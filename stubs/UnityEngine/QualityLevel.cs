// Stand-in for the Unity engine's QualityLevel: only the members the game calls.
namespace UnityEngine
{
	/// <summary>The graphics quality levels, lowest first.</summary>
	public enum QualityLevel
	{
		Fastest,
		Fast,
		Simple,
		Good,
		Beautiful,
		Fantastic
	}
}
