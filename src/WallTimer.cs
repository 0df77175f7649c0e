using UnityEngine;

/// <summary>
/// Sits on each trail segment and names the cycle that laid it.
/// </summary>
public class WallTimer : MonoBehaviour
{
	public MoveCycleDigitally owner;
	public PlayerData OwnerPlayer;
}
