/*
 * Plays the assigned sound once on Awake, through SoundManager when one exists and directly
 * otherwise, logs a warning if no sound is assigned, and then disables itself.
 */
using UnityEngine;

public class PlayOnAwake : MonoBehaviour
{
    public AudioSource soundToPlay = null;


    private void Awake()
    {
        if (soundToPlay != null)
        {
            if (SoundManager.Instance != null)
                SoundManager.Instance.PlayEffect(soundToPlay);
            else
                soundToPlay.Play(); // Play it anyway
        }
        else
            Debug.LogWarning(string.Format("{0} has attached PlayOnAwake without sound", gameObject.name));

        enabled = false;
    }
}
