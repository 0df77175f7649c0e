// Stand-in for the Unity engine's AudioSource: only the members the game calls.
namespace UnityEngine
{
	/// <summary>
	/// Plays a clip silently, keeping its play position on the real time of the frames scaled by
	/// pitch (as sound does, slow motion aside); a looping clip wraps, another stops at its end.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		/// <summary>Set by the scene: the source starts when its object wakes.</summary>
		public bool playOnAwake;

		private float pitchValue = 1f;
		private bool playing;
		private float offset;
		private float anchor;
		[System.NonSerialized]
		private bool awoken;

		/// <summary>Starts from the set time, or restarts from the beginning when already playing.</summary>
		public void Play()
		{
			if (isPlaying)
			{
				offset = 0f;
			}
			playing = true;
			anchor = Time.realtimeSinceStartup;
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
				anchor = Time.realtimeSinceStartup;
			}
		}

		/// <summary>Playback speed; the position runs this many times as fast as real time.</summary>
		public float pitch
		{
			get { return pitchValue; }
			set
			{
				offset = Position();
				anchor = Time.realtimeSinceStartup;
				pitchValue = value;
			}
		}

		/// <summary>Called once when the object wakes in a scene: plays when playOnAwake is set.</summary>
		internal void Wake()
		{
			if (awoken)
			{
				return;
			}
			awoken = true;
			if (playOnAwake && enabled)
			{
				Play();
			}
		}

		private float Position()
		{
			if (!playing)
			{
				return offset;
			}
			return offset + (Time.realtimeSinceStartup - anchor) * pitchValue;
		}

		private float ClipLength()
		{
			return clip == null ? 0f : clip.length;
		}
	}
}
