// Stand-in for the Unity engine's Texture2D: only the members the game calls.
namespace UnityEngine
{
	/// <summary>A blank image of a given size.</summary>
	public class Texture2D : Texture
	{
		private int w;
		private int h;

		public Texture2D(int width, int height)
		{
			w = width;
			h = height;
		}

		public int width
		{
			get { return w; }
		}

		public int height
		{
			get { return h; }
		}
	}
}
