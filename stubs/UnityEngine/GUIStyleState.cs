// Stand-in for the Unity engine's GUIStyleState: only the members the game calls.
namespace UnityEngine
{
	/// <summary>How a style looks in one state.</summary>
	public class GUIStyleState
	{
		public Color textColor;
	}
}
