using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects and voices according to the audio mode; survives level loads.
/// </summary>
public class SoundManager : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(SoundManager));

	private static SoundManager instance;

	public static SoundManager Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Normal is another name for AllSound.
	/// </summary>
	public enum AudioMode { AllSound, Normal = AllSound, OnlyEffects, Mute }

	/// <summary>
	/// Index into resources.
	/// </summary>
	public enum TRESources { Under_Attack }

	public AudioSource chatGameGroupMsgArrived;
	public AudioSource chatTeamMsgArrived;
	public AudioSource chatGlobalMsgArrived;
	public AudioSource chatPrivateMsgArrived;
	public AudioSource chatSystemMsgArrived;
	/// <summary>
	/// One per TRESources value, in enum order.
	/// </summary>
	public AudioSource[] resources;
	/// <summary>
	/// One per NavigationManager.NAVIGATION_BONIES value, in enum order.
	/// </summary>
	public AudioSource[] ingameBonuses;
	/// <summary>
	/// Effects volume factor between FadeEffectsToLow and FadeEffectsBackUp.
	/// </summary>
	public float effectsLowVolume = 0.3f;
	public float effectsFadeSeconds = 1f;
	/// <summary>
	/// Music volume kept while the music is dimmed for a jump.
	/// </summary>
	public float musicVolume = 1f;

	private AudioMode currentAudioMode = AudioMode.AllSound;
	private float effectsVolume = 1f;
	private AudioSource currentVoice;
	private Coroutine effectsFade;
	/// <summary>
	/// Effects played and not yet stopped, with their own volume.
	/// </summary>
	private Dictionary<AudioSource, float> inUse = new Dictionary<AudioSource, float>();

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Music plays only in Normal mode; Mute also silences effects and voices, and the listener
	/// hears nothing at all.
	/// </summary>
	public AudioMode CurrentAudioMode
	{
		get { return currentAudioMode; }
		set
		{
			log.InfoFormat("Audio mode {0}", value);
			currentAudioMode = value;
			AudioListener.volume = value == AudioMode.Mute ? 0f : 1f;
			if (MusicManager.Instance != null)
			{
				AudioSource music = MusicManager.Instance.CurrentTrackAudioSource;
				if (value != AudioMode.Normal)
				{
					music.Stop();
				}
				else if (!music.isPlaying)
				{
					music.Play();
				}
				log.DebugFormat("Music track {0} playing: {1}", MusicManager.Instance.CurrentTrack, music.isPlaying);
			}
			if (value == AudioMode.Mute)
			{
				StopAllInUse();
				if (currentVoice != null)
				{
					currentVoice.Stop();
				}
			}
		}
	}

	public void PlayEffect(AudioSource effect)
	{
		if (currentAudioMode == AudioMode.Mute)
		{
			return;
		}
		if (!inUse.ContainsKey(effect))
		{
			inUse[effect] = effect.volume;
		}
		effect.volume = inUse[effect] * effectsVolume;
		effect.Play();
	}

	public void PlayEffect(TRESources resource, AudioType type)
	{
		log.DebugFormat("Playing {0} ({1})", resource, type);
		PlayEffect(resources[(int)resource]);
	}

	/// <summary>
	/// A new voice cuts off the one still speaking.
	/// </summary>
	public void PlayVoice(AudioSource voice)
	{
		if (currentVoice != null)
		{
			currentVoice.Stop();
		}
		currentVoice = voice;
		if (currentAudioMode != AudioMode.Mute)
		{
			voice.Play();
		}
	}

	public AudioSource IngameBonus(NavigationManager.NAVIGATION_BONIES bonus)
	{
		return ingameBonuses[(int)bonus];
	}

	public void Stop(AudioSource effect)
	{
		effect.Stop();
		float volume;
		if (inUse.TryGetValue(effect, out volume))
		{
			effect.volume = volume;
			inUse.Remove(effect);
		}
	}

	public void StopAllInUse()
	{
		foreach (KeyValuePair<AudioSource, float> effect in inUse)
		{
			if (effect.Key != null)
			{
				effect.Key.Stop();
				effect.Key.volume = effect.Value;
			}
		}
		inUse.Clear();
	}

	public void FadeEffectsToLow()
	{
		FadeEffectsTo(effectsLowVolume);
	}

	public void FadeEffectsBackUp()
	{
		FadeEffectsTo(1f);
	}

	/// <summary>
	/// A new fade replaces the one still running.
	/// </summary>
	private void FadeEffectsTo(float factor)
	{
		StopCoroutine(effectsFade);
		effectsFade = StartCoroutine(FadeEffectsRoutine(effectsVolume, factor));
	}

	private IEnumerator FadeEffectsRoutine(float from, float to)
	{
		float startTime = Time.realtimeSinceStartup;
		float t = 0f;
		while (t < 1f)
		{
			t = Mathf.Clamp((Time.realtimeSinceStartup - startTime) / effectsFadeSeconds, 0f, 1f);
			SetEffectsVolume(Mathf.Lerp(from, to, t));
			yield return null;
		}
	}

	private void SetEffectsVolume(float factor)
	{
		effectsVolume = factor;
		foreach (KeyValuePair<AudioSource, float> effect in inUse)
		{
			if (effect.Key != null)
			{
				effect.Key.volume = effect.Value * factor;
			}
		}
	}
}
