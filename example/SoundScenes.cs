using UnityEngine;

/// <summary>
/// Builds the sound objects of the level and tutorial scenes, as the scene files hold them.
/// </summary>
public class SoundScenes
{
	/// <summary>
	/// An AudioFileManager found by its name, holding count voice files "name_i" of the given
	/// length (the tutorial asks "VoiceFiles_08" for 2 files and "VoiceFiles_09" for 17).
	/// </summary>
	public static AudioFileManager VoiceFiles(string name, int count, float length)
	{
		GameObject holder = new GameObject(name);
		AudioFileManager files = holder.AddComponent<AudioFileManager>();
		files.audioFiles = new AudioSource[count];
		for (int i = 0; i < count; i++)
			files.audioFiles[i] = Scenes.Sound(holder.transform, name + "_" + i, length);
		return files;
	}

	/// <summary>
	/// The level's ambient sound: a looping source that plays on awake, held at its maximum
	/// volume by an AmbientSoundController.
	/// </summary>
	public static AmbientSoundController Ambient(string name, float length, float maxVolume)
	{
		AudioSource source = Scenes.Sound(null, name, length);
		source.loop = true;
		source.playOnAwake = true;
		AmbientSoundController ambient = source.gameObject.AddComponent<AmbientSoundController>();
		ambient.maxVolume = maxVolume;
		return ambient;
	}

	/// <summary>
	/// A sound that its PlayOnAwake plays through SoundManager when the object wakes (in the scene,
	/// or when a prefab holding it is instantiated).
	/// </summary>
	public static PlayOnAwake PlayOnAwakeSound(Transform parent, string name, float length)
	{
		AudioSource source = Scenes.Sound(parent, name, length);
		PlayOnAwake play = source.gameObject.AddComponent<PlayOnAwake>();
		play.soundToPlay = source;
		return play;
	}

	/// <summary>
	/// The level's own music on the LevelStatus object (its audio, dimmed for a jump instead of the
	/// MusicManager's track and stopped at the tutorial's end): a looping source, playing on awake
	/// when play is set.
	/// </summary>
	public static AudioSource LevelMusic(GameObject level, string name, float length, bool play)
	{
		AudioSource source = level.AddComponent<AudioSource>();
		source.clip = new AudioClip(name, length);
		source.loop = true;
		source.playOnAwake = play;
		return source;
	}
}
