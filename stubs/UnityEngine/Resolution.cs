// Stand-in for the Unity engine's Resolution: only the members the game calls.
namespace UnityEngine
{
	/// <summary>A display mode's size in pixels.</summary>
	public struct Resolution
	{
		public int width;
		public int height;

		internal Resolution(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}
}
