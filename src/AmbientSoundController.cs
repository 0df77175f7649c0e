using System.Collections;
using UnityEngine;

/// <summary>
/// Holds the ambient sound (this object's AudioSource) at its maximum volume, except while a fade
/// runs; mixing resumes only when asked.
/// </summary>
public class AmbientSoundController : MonoBehaviour
{
	public static AmbientSoundController Instance { get; private set; }

	public float maxVolume = 1f;

	private bool mixing = true;

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		if (mixing)
		{
			audio.volume = maxVolume;
		}
	}

	/// <summary>
	/// Stops the mixing and fades the volume to the given level over the given seconds.
	/// </summary>
	public IEnumerator FadeTo(float volume, float seconds)
	{
		mixing = false;
		float startVolume = audio.volume;
		for (float t = 0; t < seconds; t += Time.deltaTime)
		{
			audio.volume = Mathf.Lerp(startVolume, volume, t / seconds);
			yield return null;
		}
		audio.volume = volume;
	}

	public void SetMax(float volume)
	{
		maxVolume = volume;
	}

	public void ResumeAmbientSoundMixing()
	{
		mixing = true;
	}
}
