/*
 * Checks the music, ambient and effect sound managers by running the test engine a given number of
 * frames and asserting on the AudioSource state left behind. Each frame advances game time by 0.02
 * s, so a frame count stands for a duration: 50 frames are 1 s.
 */
using UnityEngine;
using Xunit;

public class AudioTests
{
	/// <summary>
	/// Starts the menu (letting its load tester mute the sound first), then plays the menu's track
	/// 0 afresh with music and effects on.
	/// </summary>
	private static MusicManager MenuMusic()
	{
		TestEngine.Start("frames 150\n");
		SoundManager.Instance.CurrentAudioMode = SoundManager.AudioMode.AllSound;
		MusicManager music = MusicManager.Instance;
		foreach (AudioSource track in music.soundTracks)
			track.Stop();
		music.NextTrack = 0;
		return music;
	}

	[Fact]
	public void SceneSoundsWakeAsWrittenAndMuteKeepsPlayOnAwakeSilent()
	{
		MenuMusic();
		// The registered scene builds a play-on-awake source, an ambient source at volume 0.5 and
		// two voice files, and one frame after the load lets them wake.
		EngineHost.RegisterScene("SoundTestLevel", delegate()
		{
			SoundScenes.PlayOnAwakeSound(null, "LevelStart", 1f);
			SoundScenes.Ambient("Ambient", 4f, 0.5f);
			SoundScenes.VoiceFiles("VoiceFiles_08", 2, 1f);
		});
		EngineHost.LoadScene("SoundTestLevel");
		TestEngine.Run("frames 1\n");
		AmbientSoundController ambient = AmbientSoundController.Instance;
		Assert.True(GameObject.Find("LevelStart").audio.isPlaying);
		Assert.True(ambient.audio.isPlaying);
		Assert.Equal(0.5f, ambient.audio.volume);
		Assert.Equal("VoiceFiles_08_1", AudioFileManager.GetAudioSource("VoiceFiles_08", 1).name);

		ambient.StartCoroutine(ambient.FadeTo(0f, 1f));
		// 55 frames (1.1 s) give the fade time to reach 0.
		TestEngine.Run("frames 55\n");
		Assert.Equal(0f, ambient.audio.volume);
		ambient.SetMax(0.2f);
		ambient.ResumeAmbientSoundMixing();
		TestEngine.Run("frames 1\n");
		Assert.Equal(0.2f, ambient.audio.volume);

		SoundManager.Instance.CurrentAudioMode = SoundManager.AudioMode.Mute;
		// Loaded again while muted, the play-on-awake source stays silent, checked right after the
		// load without running a frame.
		EngineHost.LoadScene("SoundTestLevel");
		Assert.False(GameObject.Find("LevelStart").audio.isPlaying);
		SoundManager.Instance.CurrentAudioMode = SoundManager.AudioMode.AllSound;
	}

	[Fact]
	public void TrackSwitchWaitsForTheLoopEndAndCrossFades()
	{
		MusicManager music = MenuMusic();
		AudioSource from = music.soundTracks[0];
		AudioSource to = music.soundTracks[3];
		// Off the frame grid, so the loop's end falls between two frames as on a real machine.
		from.time = 0.01f;
		TestEngine.Run("frames 100\n");

		music.NextTrack = 3;
		music.PlayTransition(0);
		// Stops two frames short of the loop's end by dividing the remaining loop time by the 0.02
		// s step and taking 2 off, e.g. 5.4 s gives 270 - 2 = 268 frames, so the switch has not
		// happened yet.
		TestEngine.Run("frames " + ((int)(music.TimeToNextLoopStart / 0.02f) - 2) + "\n");
		Assert.Equal(0, music.CurrentTrack);
		Assert.False(to.isPlaying);
		Assert.False(music.soundTrackTransitions[0].isPlaying);
		Assert.Equal(1f, from.volume);

		TestEngine.Run("frames 4\n");
		Assert.True(to.isPlaying);
		Assert.True(to.time < 0.1f);
		Assert.True(music.soundTrackTransitions[0].isPlaying);
		Assert.True(from.isPlaying);
		Assert.InRange(from.volume, 0.01f, 0.99f);

		TestEngine.Run("frames 10\n");
		Assert.False(from.isPlaying);
		Assert.Equal(3, music.CurrentTrack);
	}

	[Fact]
	public void BeatTimingFollowsThePlayPositionAndBulletTimePitch()
	{
		MusicManager music = MenuMusic();
		TestEngine.Run("frames 130\n");

		// 130 frames at 0.02 s put the track at 2.6 s, so the next beat, bar and cycle fall at
		// 3.0, 4.0 and 8.0 s, and here the loop start coincides with the cycle.
		Assert.Equal(2.6f, music.CurrentTrackAudioSource.time, 3);
		Assert.Equal(0.4f, music.TimeToNextBeat, 3);
		Assert.Equal(1.4f, music.TimeToNextBar, 3);
		Assert.Equal(5.4f, music.TimeToNextCycle, 3);
		Assert.Equal(5.4f, music.TimeToNextLoopStart, 3);

		TimeManager timeManager = GameManager.Instance.CurrentGameGroup.TimeManager;
		// Bullet time at a time scale of 0.5 gives a pitch of 0.75 after one frame, and the
		// reported beat duration becomes 0.375 s.
		timeManager.IsBulletTime = true;
		timeManager.TimeScale = 0.5f;
		TestEngine.Run("frames 1\n");
		Assert.Equal(0.75f, music.CurrentTrackAudioSource.pitch, 3);
		Assert.Equal(0.375f, music.DurationBeat, 3);
		timeManager.setNormalTime();
		music.CurrentTrackAudioSource.pitch = 1f;
	}

	[Fact]
	public void FadeOutStopsTheTrackAndFadeToZeroKeepsItsTime()
	{
		MusicManager music = MenuMusic();
		AudioSource track = music.CurrentTrackAudioSource;

		music.FadeOut(2f);
		// After 50 frames, half of the 2 s fade, the track still plays at a partial volume; 55
		// more frames pass its end, where the track is stopped and its volume set back to 1.
		TestEngine.Run("frames 50\n");
		Assert.True(track.isPlaying);
		Assert.InRange(track.volume, 0.01f, 0.99f);
		TestEngine.Run("frames 55\n");
		Assert.False(track.isPlaying);
		Assert.Equal(1f, track.volume);

		// The ended fade no longer holds the track down.
		music.NextTrack = 0;
		TestEngine.Run("frames 5\n");
		Assert.True(track.isPlaying);

		music.FadeToZero(0);
		Assert.False(track.isPlaying);
		Assert.Equal(2f, music.fadeOutTime);
	}

	[Fact]
	public void EachAudioModeSilencesWhatItSays()
	{
		MusicManager music = MenuMusic();
		SoundManager sound = SoundManager.Instance;
		AudioSource chat = sound.chatTeamMsgArrived;
		AudioSource underAttack = sound.resources[(int)SoundManager.TRESources.Under_Attack];
		AudioSource voice = sound.chatSystemMsgArrived;

		sound.CurrentAudioMode = SoundManager.AudioMode.OnlyEffects;
		Assert.False(music.CurrentTrackAudioSource.isPlaying);
		sound.PlayEffect(chat);
		sound.PlayVoice(voice);
		Assert.True(chat.isPlaying);
		Assert.True(voice.isPlaying);

		// Mute stops the effects and voices already playing, sets the listener volume to 0 and
		// keeps new effects from starting.
		sound.CurrentAudioMode = SoundManager.AudioMode.Mute;
		Assert.False(chat.isPlaying);
		Assert.False(voice.isPlaying);
		Assert.Equal(0f, AudioListener.volume);
		sound.PlayEffect(SoundManager.TRESources.Under_Attack, AudioType.Level);
		Assert.False(underAttack.isPlaying);

		sound.CurrentAudioMode = SoundManager.AudioMode.AllSound;
		Assert.True(music.CurrentTrackAudioSource.isPlaying);
		Assert.Equal(1f, AudioListener.volume);
		sound.PlayEffect(SoundManager.TRESources.Under_Attack, AudioType.Level);
		Assert.True(underAttack.isPlaying);
		sound.StopAllInUse();
	}

	[Fact]
	public void EffectsFadeToLowAndBackAndStopRestoresTheirVolume()
	{
		MenuMusic();
		SoundManager sound = SoundManager.Instance;
		AudioSource effect = sound.chatGlobalMsgArrived;

		sound.PlayEffect(effect);
		sound.FadeEffectsToLow();
		// 60 frames (1.2 s) let the fade down reach effectsLowVolume, and likewise let the fade
		// back up reach 1.
		TestEngine.Run("frames 60\n");
		Assert.Equal(sound.effectsLowVolume, effect.volume, 3);

		sound.FadeEffectsBackUp();
		TestEngine.Run("frames 60\n");
		Assert.Equal(1f, effect.volume, 3);

		sound.FadeEffectsToLow();
		TestEngine.Run("frames 60\n");
		// Stopping an effect while it is faded low puts its volume back to 1.
		sound.Stop(effect);
		Assert.False(effect.isPlaying);
		Assert.Equal(1f, effect.volume);
		sound.FadeEffectsBackUp();
		TestEngine.Run("frames 60\n");
	}
}
