// Stand-in for the Unity engine's AudioSource: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Plays a clip silently, keeping its play position on Time.time scaled by pitch.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		private float pitchValue = 1f;
		private bool playing;
		private float offset;
		private float anchor;

		/// <summary>Starts from the set time, or restarts from the beginning when already playing.</summary>
		public void Play()
		{
			if (isPlaying)
			{
				offset = 0f;
			}
			playing = true;
			anchor = Time.time;
		}

		/// <summary>Stops and rewinds.</summary>
		public void Stop()
		{
			playing = false;
			offset = 0f;
		}

		/// <summary>True after Play until the clip has run out (never runs out when looping).</summary>
		public bool isPlaying
		{
			get
			{
				if (playing && !loop && Position() >= ClipLength())
				{
					Stop();
				}
				return playing;
			}
		}

		/// <summary>Play position in seconds.</summary>
		public float time
		{
			get
			{
				if (!isPlaying)
				{
					return offset;
				}
				float t = Position();
				if (loop && ClipLength() > 0f)
				{
					t = t % ClipLength();
				}
				return t;
			}
			set
			{
				offset = value;
				anchor = Time.time;
			}
		}

		/// <summary>Playback speed; the position runs this many times as fast as Time.time.</summary>
		public float pitch
		{
			get { return pitchValue; }
			set
			{
				offset = Position();
				anchor = Time.time;
				pitchValue = value;
			}
		}

		private float Position()
		{
			if (!playing)
			{
				return offset;
			}
			return offset + (Time.time - anchor) * pitchValue;
		}

		private float ClipLength()
		{
			return clip == null ? 0f : clip.length;
		}
	}
}
