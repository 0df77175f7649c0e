// Stand-in for the Unity engine's Application: level loading through the host's registered scenes.
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Application
	{
		private static string webPlayerPage;

		public static string loadedLevelName { get; internal set; }

		/// <summary>The standalone player of this system, or its web player once the host has asked for it.</summary>
		public static RuntimePlatform platform
		{
			get
			{
				bool osx = RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
				if (webPlayerPage != null)
					return osx ? RuntimePlatform.OSXWebPlayer : RuntimePlatform.WindowsWebPlayer;
				if (osx)
					return RuntimePlatform.OSXPlayer;
				return RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		/// <summary>The page's address in a web player; empty in a standalone player.</summary>
		public static string srcValue
		{
			get { return webPlayerPage ?? ""; }
		}

		/// <summary>Host: runs the game in the web player, embedded in the page at that address.</summary>
		public static void RunInWebPlayer(string pageAddress)
		{
			webPlayerPage = pageAddress;
		}

		public static string unityVersion
		{
			get { return "3.5.7 (stand-in)"; }
		}

		/// <summary>Done at the end of the frame: what is not kept is destroyed, then the scene is built.</summary>
		public static void LoadLevel(string name)
		{
			EngineHost.RequestLoad(name);
		}

		public static bool CanStreamedLevelBeLoaded(string levelName)
		{
			return EngineHost.HasScene(levelName);
		}

		public static float GetStreamProgressForLevel(string levelName)
		{
			return EngineHost.HasScene(levelName) ? 1f : 0f;
		}

		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}
	}
}
