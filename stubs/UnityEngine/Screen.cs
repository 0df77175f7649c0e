// Stand-in for the Unity engine's Screen: only the members the game calls.
namespace UnityEngine
{
	/// <summary>The game window. There is no real display: the window size is what was last set
	/// (1024x768 at start) and the modes are a fixed list whose largest entry is the desktop's.</summary>
	public sealed class Screen
	{
		private static readonly Resolution[] modes = new Resolution[]
		{
			new Resolution(640, 480), new Resolution(800, 600), new Resolution(1024, 768),
			new Resolution(1280, 720), new Resolution(1280, 1024), new Resolution(1920, 1080)
		};
		private static int currentWidth = 1024;
		private static int currentHeight = 768;
		private static bool isFullScreen;

		public static int width
		{
			get { return currentWidth; }
		}

		public static int height
		{
			get { return currentHeight; }
		}

		public static bool fullScreen
		{
			get { return isFullScreen; }
			set { isFullScreen = value; }
		}

		/// <summary>The desktop's resolution.</summary>
		public static Resolution currentResolution
		{
			get { return modes[modes.Length - 1]; }
		}

		/// <summary>The supported full-screen modes, smallest first.</summary>
		public static Resolution[] resolutions
		{
			get { return (Resolution[])modes.Clone(); }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			currentWidth = width;
			currentHeight = height;
			isFullScreen = fullscreen;
		}
	}
}
