// Stand-in for the Unity engine's AudioClip: only the members the game calls.
namespace UnityEngine
{
	/// <summary>A silent clip of a given length in seconds.</summary>
	public class AudioClip : Object
	{
		private float clipLength;

		public AudioClip(string name, float length)
		{
			this.name = name;
			clipLength = length;
		}

		public float length
		{
			get { return clipLength; }
		}
	}
}
