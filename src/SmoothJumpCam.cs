using UnityEngine;

/// <summary>
/// The camera shown while the player's cycle jumps.
/// </summary>
public class SmoothJumpCam : MonoBehaviour
{
	/// <summary>
	/// The jump has landed: the jump camera switches off.
	/// </summary>
	public void Done()
	{
		camera.enabled = false;
		enabled = false;
	}
}
