/*
 * Holds per-object audio settings set in the inspector; it has no behaviour of its own.
 */
using UnityEngine;

public class JCsAudioSource : MonoBehaviour {
	public bool keepPitchConstant = false;
	public int customVolume = 1;
	public int customPitch = 1;
	public int bpm = 120;
}
