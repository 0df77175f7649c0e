// Stand-in for the Unity engine's RectOffset: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Pixel offsets on each side of a rectangle.</summary>
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;
	}
}
