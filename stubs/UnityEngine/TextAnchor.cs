// Stand-in for the Unity engine's TextAnchor: only the values the game uses, plus the default.
namespace UnityEngine
{
	/// <summary>Where text sits in its rectangle.</summary>
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2
	}
}
