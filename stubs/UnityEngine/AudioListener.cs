// Stand-in for the Unity engine's AudioListener: only the members the game calls.
namespace UnityEngine
{
	/// <summary>The ears of the scene; nothing is heard while the volume is 0.</summary>
	public class AudioListener : Behaviour
	{
		private static float listenerVolume = 1f;

		/// <summary>Master volume of every sound, 0 to 1.</summary>
		public static float volume
		{
			get { return listenerVolume; }
			set { listenerVolume = Mathf.Clamp(value, 0f, 1f); }
		}
	}
}
