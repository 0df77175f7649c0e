using System.Collections;
using UnityEngine;

/// <summary>
/// Two demo cycles flanking the player, one on the left and one on the right.
/// </summary>
public class LeftRightCycle : MonoBehaviour
{
	public static LeftRightCycle Instance { get; private set; }

	/// <summary>Sideways distance of each cycle from the player.</summary>
	public float distance = 10f;
	public float spawnDelay = 0.5f;

	/// <summary>The left and the right cycle, once spawned.</summary>
	public CycleParameters[] cycles = new CycleParameters[2];

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Once both spawned cycles are shot (crashed or gone), the pair is done and removes itself, so
	/// a wait for the LeftRightCycle to be null ends.
	/// </summary>
	void Update()
	{
		if (cycles[0] == null && cycles[1] == null)
		{
			return;
		}
		foreach (CycleParameters cycle in cycles)
		{
			if (cycle != null && cycle.MoveCycleDigitally.CycleCollisions.enabled)
			{
				return;
			}
		}
		Destroy(this);
	}

	/// <summary>
	/// Spawns the left cycle, then the right one, beside the player and facing its way.
	/// </summary>
	public IEnumerator SpawnCycle()
	{
		Transform player = GameManager.Instance.PlayerSelfData.CycleParameters.transform;
		cycles[0] = TutorialStateManager.SpawnCycle("Leftie", Color.red, player.position - player.right * distance, player.rotation, false);
		yield return new WaitForSeconds(spawnDelay);
		cycles[1] = TutorialStateManager.SpawnCycle("Rightie", new Color(0f, 1f, 0f, 1f), player.position + player.right * distance, player.rotation, false);
	}

	/// <summary>
	/// Hands both cycles to the AI (useAI true) or leaves them driven from outside (false).
	/// </summary>
	public IEnumerator ActivateCycle(bool useAI)
	{
		foreach (CycleParameters cycle in cycles)
		{
			cycle.PlayerData.IsNetworkControlled = !useAI;
		}
		yield return null;
	}

	/// <summary>
	/// Puts both cycles back beside the player, facing its way.
	/// </summary>
	public void IdlePosition()
	{
		Transform player = GameManager.Instance.PlayerSelfData.CycleParameters.transform;
		cycles[0].transform.position = player.position - player.right * distance;
		cycles[1].transform.position = player.position + player.right * distance;
		cycles[0].transform.rotation = player.rotation;
		cycles[1].transform.rotation = player.rotation;
	}
}
