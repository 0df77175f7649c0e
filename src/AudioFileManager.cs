/*
 * Looks up an AudioSource by index in the inspector-filled array of a scene object found by name.
 * When the object or its component is missing, it logs a fatal message and returns null.
 */
using System;
using UnityEngine;
public class AudioFileManager : MonoBehaviour {
	public AudioSource[] audioFiles;
	
	private static readonly JCsLogger log = new JCsLogger (typeof(AudioFileManager));
	
	public AudioSource GetFile (int audioFileID){
		// There is no bounds check, so an ID outside the array throws IndexOutOfRangeException.
		return audioFiles [audioFileID];
	}
	
	public static AudioFileManager GetInstanceByName (string name) {
		GameObject go = GameObject.Find(name);
		if (go == null) {
			log.FatalFormat("Could not find an AudioFileManager by the name '{0}'", name);
			return null;
		}
		AudioFileManager instance = go.GetComponent(typeof(AudioFileManager)) as AudioFileManager;
		if (instance == null) {
			log.FatalFormat("GameObject {0} has no AudioFileManager component attached", name);
			return null;
		}
		return instance;
	}
	
	public static AudioSource GetAudioSource(string afmName, int audioFileID){
		AudioFileManager afm = GetInstanceByName (afmName);
		return afm == null ? null : afm.GetFile (audioFileID);
	}
	
	public static AudioSource[] ListAllAudioSources(){
		// FindObjectsOfTypeAll also returns inactive objects and loaded assets, not only active
		// scene objects.
		return (AudioSource[])UnityEngine.Object.FindObjectsOfTypeAll(typeof(AudioSource));
	}
}
