/*
 * Plays looping music tracks and keeps them in step by time. Setting NextTrack starts a track at
 * once when the current one is silent, or schedules a switch for the end of the current loop,
 * which OnGUI then carries out as a short crossfade with the next track started at the same
 * playback position. Fades (out, low, harsh, to zero) are flags or a coroutine timed with
 * Time.realtimeSinceStartup, so Time.timeScale does not slow them. Beat, bar and cycle timings
 * come from beatsPerMinute and the current track's pitch. Each OnGUI call also lowers the pitch
 * during bullet time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Custom/Music Manager")]
public class MusicManager : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(MusicManager));
	
	/// <summary>
	/// Set by the first Awake; later copies destroy their GameObject.
	/// </summary>
	private static MusicManager instance = null;
	
	public int beatsPerMinute = 120;
	public int beatsPerBar = 4;
	public int barsPerCycle = 4;
	/// <summary>
	/// Indexed by track number; OnGUI copies the entry for the incoming track into beatsPerMinute
	/// when a switch starts, so every index passed to NextTrack needs an entry.
	/// </summary>
	public int[] beatsPerMinutePerTrack;
	public float crossFadeTime = 0.125f;
	
	public float fadeOutTime = 2f;
	
	public float fadeLowLevel = 0.6f;
	public float fadeLowTime = 1.0f;
	
	public AudioSource[] soundTracks;
	
	public AudioSource[] soundTrackTransitions;
	
	private int currentTrack = 0;
	private int nextTrack = 0;
	
	/// <summary>
	/// Real-time moment at or after which OnGUI may begin the scheduled crossfade.
	/// </summary>
	private float switchTime = 0;
	private float crossFadeStartTime = 0;
	private bool isCrossFading = false;
	private bool isFadingOut = false;
	private bool isHarshFadeOut = false;
	private bool isFadeLow = false;
	private float fadeOutStartTime = 0;
	
	/// <summary>
	/// Captured when a fade or crossfade begins, so the fade keeps acting on that source even after
	/// currentTrack changes.
	/// </summary>
	private AudioSource tmpCurrentTrack;
	private AudioSource tmpNextTrack;
	
	#region Properties
	public int CurrentTrack
	{
		get { return currentTrack; }
	}

	public AudioSource CurrentTrackAudioSource
	{
		get { return soundTracks[currentTrack]; }
	}
	
	public int NextTrack
	{
		set
		{
			// A silent current track means nothing to stay in step with, so the new track starts
			// at once; the debug cue coroutines start only on this path.
			if (!soundTracks[currentTrack].isPlaying)
			{
				currentTrack = value;
				nextTrack = value;
				if (SoundManager.Instance == null || SoundManager.Instance.CurrentAudioMode == SoundManager.AudioMode.Normal)
				{
					soundTracks[currentTrack].Play();
				}
				log.DebugFormat("Starting with track {0}", currentTrack);
				
				if (log.IsDebugEnabled)
				{
					StartCoroutine(TestBeats());
					StartCoroutine(TestBars());
					StartCoroutine(TestCycles());
				}
			}
			else if (value != currentTrack)
			{
				// Example: an 8 s clip at position 5.5 s gives a switchTime 2.5 s from now.
				// Setting a different track again before then replaces both nextTrack and the
				// wait.
				switchTime = Time.realtimeSinceStartup + TimeToNextLoopStart;
				log.DebugFormat("Switching from {0} to {1} in {2}", currentTrack, value, TimeToNextLoopStart);
				
				nextTrack = value;
			}
			else
			{
				log.WarnFormat("Tried to change from track {0} to itself", nextTrack);
			}
		}
	}
	
	/// <summary>
	/// This and the two coroutines below are debug cues that play a sound at each cycle, beat or
	/// bar boundary and end once the current track stops playing.
	/// </summary>
	public IEnumerator TestCycles()
	{
		while(soundTracks[currentTrack].isPlaying)
		{
			log.DebugFormat("Time to next cycle: {0}", MusicManager.Instance.TimeToNextCycle);
			
			// WaitForSeconds counts scaled time, so under a lowered Time.timeScale the cue waits
			// longer in real time.
			yield return new WaitForSeconds(MusicManager.Instance.TimeToNextCycle);
			
			AnimEffectBox.AEBInstance.soundFadeOut.Play();
		}
	}
	
	public IEnumerator TestBeats()
	{
		while(soundTracks[currentTrack].isPlaying)
		{
			yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);
			
			AnimEffectBox.AEBInstance.soundBump.Play();
		}
	}
	
	public IEnumerator TestBars()
	{
		while(soundTracks[currentTrack].isPlaying)
		{
			yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
			
			AnimEffectBox.AEBInstance.soundRotateLeft.Play();
		}
	}
	
	public float DurationLoop
	{
		get { return soundTracks[currentTrack].clip.length; }
	}

	public float DurationCycle
	{
		// At 120 bpm and pitch 1 a beat is 0.5 s, a bar of 4 beats is 2 s and a cycle of 4 bars is
		// 8 s.
		get { return MeasureTime(beatsPerBar * barsPerCycle); }
	}
	
	public float DurationBar
	{
		get { return MeasureTime(beatsPerBar); }
	}
	
	public float DurationBeat
	{
		get { return MeasureTime(1); }
	}
	
	public float TimeToNextLoopStart
	{
		// Seconds left before the clip wraps, read from the current playback position.
		get { return soundTracks[currentTrack].clip.length - soundTracks[currentTrack].time; }
	}
	
	public float TimeToNextCycle
	{
		get { return TimeToNextMeasure(DurationCycle); }
	}
	
	public float TimeToNextBar
	{
		get { return TimeToNextMeasure(DurationBar); }
	}
	
	public float TimeToNextBeat
	{
		get { return TimeToNextMeasure(DurationBeat); }
	}
	
	/// <summary>
	/// Steps time up in whole measures until the position minus it is at most one measure, then
	/// returns what is left of that measure. With measure 0.5 and position 1.3, time goes to 0.5
	/// and then 1.0, the remainder is 0.3 and the result is 0.2. At exactly 1.0 the result is 0,
	/// and at 0 it is a full measure. Needs a measureTime above zero, or the loop does not end once
	/// the position is above zero.
	/// </summary>
	private float TimeToNextMeasure(float measureTime)
	{
		float time = 0;
		
		while ((soundTracks[currentTrack].time - time) > measureTime)
		{
			time += measureTime;
		}
		
		return measureTime - (soundTracks[currentTrack].time - time);
	}
	
	private float MeasureTime(float measure)
	{
		// Scaled by the current track's pitch, so pitch changes from harsh fades or bullet time
		// change every beat, bar and cycle timing.
		float measureTime = (60f / beatsPerMinute) * soundTracks[currentTrack].pitch;
		return measureTime * measure;
	}

	public static MusicManager Instance
	{
		get { return instance; }
	}
	#endregion
	
	
	void Awake()
	{
		log.DebugFormat("{0}.Awake()", gameObject.name);
		if (instance != null && instance != this)
		{
			Destroy(this.gameObject);
		
			return;
		}
		
		instance = this;
	}
	
	void Start()
	{
		log.DebugFormat("Track {0} playing: {1}", currentTrack, soundTracks[currentTrack].isPlaying);
	}
	
	public void FadeOut(float fadeOutTime)
	{
		// Kept in the field, so later plain FadeOut calls reuse this duration.
		this.fadeOutTime = fadeOutTime;
		FadeOut();
	}
	
	public void FadeOut()
	{
		log.DebugFormat("Fading out track {0} in {1}", currentTrack, fadeOutTime);
		// Leaves isFadeLow and isHarshFadeOut as they are; when several flags are set, the block
		// that comes later in OnGUI writes the volume last.
		isFadingOut = true;
		fadeOutStartTime = Time.realtimeSinceStartup;
		
		tmpCurrentTrack = soundTracks[currentTrack];
	}
	
	public void FadeLow()
	{
		isFadingOut = false;
		isHarshFadeOut = false;
		isFadeLow = true;
		// Shares fadeOutStartTime with the other fades. Once finished, the lowered level stays
		// until something else sets the volume.
		fadeOutStartTime = Time.realtimeSinceStartup;
		
		tmpCurrentTrack = soundTracks[currentTrack];
	}
	
	/// <summary>
	/// Fades the current track to silence over the given seconds (0 stops it at once) and stops it;
	/// fadeOutTime stays as it is for FadeOut. Clears the other fades so only this curve sets the
	/// volume.
	/// </summary>
	public void FadeToZero(float seconds)
	{
		log.DebugFormat("Fading track {0} to zero in {1}", currentTrack, seconds);
		isFadingOut = false;
		isHarshFadeOut = false;
		isFadeLow = false;
		StartCoroutine(FadeToZeroCo(soundTracks[currentTrack], seconds));
	}
	
	/// <summary>
	/// Acts on the source captured at the call, so a later track switch does not redirect it.
	/// Negative seconds behave like 0. The volume goes back to 1 after Stop so that the next Play
	/// is audible.
	/// </summary>
	private IEnumerator FadeToZeroCo(AudioSource track, float seconds)
	{
		float startTime = Time.realtimeSinceStartup;
		float progress = 0;
		while (progress < 1 && seconds > 0)
		{
			progress = Mathf.Clamp((Time.realtimeSinceStartup - startTime) / seconds, 0, 1);
			track.volume = Mathfx.Hermite(1, 0, progress);
			yield return null;
		}
		track.Stop();
		track.volume = 1;
	}
	
	public void HarshFadeOut(float fadeOutTime)
	{
		log.DebugFormat("Harsh fade out of track {0} in {1}", currentTrack, fadeOutTime);
		// Besides the volume, OnGUI also drops the pitch from 1 to 0.2 over this time and resets
		// both once the fade ends.
		this.fadeOutTime = fadeOutTime;
		
		isFadeLow = false;
		isFadingOut = false;
		isHarshFadeOut = true;
		fadeOutStartTime = Time.realtimeSinceStartup;
		
		tmpCurrentTrack = soundTracks[currentTrack];
	}
	
	public void PlayTransition(int transitionIndex)
	{
		StartCoroutine(PlayTransitionCo(transitionIndex));
	}
	
	public IEnumerator PlayTransitionCo(int transitionIndex)
	{
		// Waits for the current loop's end, then starts the transition source at the current
		// track's position so the two play in step.
		yield return new WaitForSeconds(TimeToNextLoopStart);
		
		soundTrackTransitions[transitionIndex].time = soundTracks[currentTrack].time;
		if (SoundManager.Instance == null || SoundManager.Instance.CurrentAudioMode == SoundManager.AudioMode.Normal)
		{
			soundTrackTransitions[transitionIndex].Play();
		}
	}
	
	void OnGUI()
	{
		// OnGUI can run several times per frame; isCrossFading lets the switch start only once,
		// and every fade uses elapsed real time, so extra calls only rewrite the same values.
		if (currentTrack != nextTrack && !isCrossFading && Time.realtimeSinceStartup >= switchTime)
		{
			log.DebugFormat("Now switching from {0} to {1}", currentTrack, nextTrack);
			
			crossFadeStartTime = Time.realtimeSinceStartup;
			isCrossFading = true;
			
			tmpCurrentTrack = soundTracks[currentTrack];
			tmpNextTrack = soundTracks[nextTrack];
			
			tmpNextTrack.volume = 1f;
			// Pitch is reset in case an earlier harsh fade or bullet time changed it; the position
			// is copied so the incoming track plays in step with the outgoing one.
			tmpNextTrack.pitch = 1f;
			tmpNextTrack.time = tmpCurrentTrack.time;

			if (SoundManager.Instance == null || SoundManager.Instance.CurrentAudioMode == SoundManager.AudioMode.Normal)
			{
				tmpNextTrack.Play();
			}
			
			// Switched now, before the crossfade ends, so timings during the fade use the incoming
			// rate with the outgoing track's position and pitch.
			beatsPerMinute = beatsPerMinutePerTrack[nextTrack];
		}
		
		if (isCrossFading)
		{
			// |0..................crossFadeTime|crossFadeTime..................0|
			float currentTime = Time.realtimeSinceStartup - crossFadeStartTime;
			
			//  0 <= currentTime <= crossFadeTime
			float progress = Mathf.Clamp(currentTime / crossFadeTime, 0, 1);
			
			//  1 <= volume      <= 0
			tmpCurrentTrack.volume = Mathfx.Hermite(1, 0, progress);
			
			// Clamp returns exactly 1 once the elapsed time reaches crossFadeTime, so this
			// equality check is reached.
			if (progress == 1)
			{
				tmpCurrentTrack.Stop();
				// Restored so that starting this track again from silence is not silent.
				tmpCurrentTrack.volume = 1;
				
				isCrossFading = false;
				// currentTrack changes only here, so until the fade ends every timing property
				// still reads the outgoing track.
				currentTrack = nextTrack;
			}
		}
		
		if (isFadingOut)
		{
			// |0..................fadeOutTime|fadeOutTime..................0|
			float currentTime = Time.realtimeSinceStartup - fadeOutStartTime;
			
			//  0 <= currentTime <= fadeOutTime
			float progress = Mathf.Clamp(currentTime / fadeOutTime, 0, 1);
			
			//  1 <= volume      <= 0
			tmpCurrentTrack.volume = Mathfx.Hermite(1, 0, progress);
			// The fade ends here, so a later Play of this track is not stopped again; the volume
			// is restored to 1 so the next Play is not silent.
			if (progress == 1)
			{
				isFadingOut = false;
				tmpCurrentTrack.Stop();
				tmpCurrentTrack.volume = 1;
			}
		}
		
		if (isFadeLow)
		{
			// |0..................fadeLowTime|fadeLowTime..................0|
			float currentTime = Time.realtimeSinceStartup - fadeOutStartTime;
			
			//  0 <= currentTime <= fadeLowTime
			float progress = Mathf.Clamp(currentTime / fadeLowTime, 0, 1);
			
			//  1 <= volume      <= fadeLowLevel
			tmpCurrentTrack.volume = Mathfx.Hermite(1, fadeLowLevel, progress);
			if (progress == 1)
			{
				isFadeLow = false;
				// The final level is written explicitly and stays at fadeLowLevel (0.6 by default)
				// after the flag clears.
				tmpCurrentTrack.volume = fadeLowLevel;
			}
		}
		
		if (isHarshFadeOut)
		{
			// |0..................fadeOutTime|fadeOutTime..................0|
			float currentTime = Time.realtimeSinceStartup - fadeOutStartTime;
			
			//  0 <= currentTime <= fadeOutTime
			float progress = Mathf.Clamp(currentTime / fadeOutTime, 0, 1);
			
			//  1 <= volume      <= 0
			tmpCurrentTrack.volume = Mathfx.Hermite(1, 0, progress);
			tmpCurrentTrack.pitch = Mathfx.Hermite(1, 0.2f, progress);
			if (progress == 1)
			{
				isHarshFadeOut = false;
				tmpCurrentTrack.Stop();
				tmpCurrentTrack.pitch = 1;
				tmpCurrentTrack.volume = 1;
			}
		}
		
		// A standalone server, or a client without a game group, skips the bullet-time pitch.
		if ((NetworkManager.Instance != null) && (!NetworkManager.Instance.IsStandaloneServer) &&
		    (GameManager.Instance != null) && (!GameManager.Instance.HasNoGameGroup))
		{
			TimeManager timeManager = GameManager.Instance.CurrentGameGroup.TimeManager;
			if (timeManager.IsBulletTime && (timeManager.TimeScale > timeManager.BulletTimeScale) &&
				(soundTracks[currentTrack] != null) && (soundTracks[currentTrack].isPlaying))
			{
				// The pitch moves halfway from 1 toward the time scale: a scale of 0.5 gives 0.75.
				// It applies only while the scale is still above BulletTimeScale.
				soundTracks[currentTrack].pitch = 1 - ((1 - timeManager.TimeScale) / 2);
			}
		}
	}
}
