using UnityEngine;

/// <summary>
/// A marker that points the player at a tutorial target; hidden until activated.
/// </summary>
public class GUITutorialPointer : MonoBehaviour
{
	public AudioSource Beep;
	/// <summary>Whether the marker points at a power-up.</summary>
	public bool isPowerUp;

	public void Activate()
	{
		gameObject.SetActiveRecursively(true);
	}
}
