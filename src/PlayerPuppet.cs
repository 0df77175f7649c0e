using System.Collections;
using UnityEngine;

/// <summary>
/// The player's cycle as the tutorial shows it off.
/// </summary>
public class PlayerPuppet
{
	private static readonly JCsLogger log = new JCsLogger(typeof(PlayerPuppet));

	public float beamHeight = 20.0f;
	public float beamSeconds = 1.5f;
	private PlayerData player;

	public PlayerPuppet(PlayerData player)
	{
		this.player = player;
	}

	/// <summary>
	/// Lowers the cycle's models from beamHeight onto the cycle; yield it to wait for the landing.
	/// </summary>
	public IEnumerator BeamPlayerDown(string playerName)
	{
		log.DebugFormat("Beaming down {0}", playerName);
		Transform modelHi = player.CycleParameters.cycleModelHi.transform;
		Transform modelLo = player.CycleParameters.cycleModelLo.transform;
		Vector3 positionHi = modelHi.localPosition;
		Vector3 positionLo = modelLo.localPosition;
		float started = Time.time;
		float progress = 0f;
		while (progress < 1f)
		{
			progress = Mathf.Clamp01((Time.time - started) / beamSeconds);
			Vector3 offset = Vector3.up * beamHeight * (1f - progress);
			modelHi.localPosition = positionHi + offset;
			modelLo.localPosition = positionLo + offset;
			yield return null;
		}
	}
}
