using UnityEngine;

/// <summary>
/// The behaviour of a computer-driven cycle; AiManager lists cycles by their Brain.
/// </summary>
public class Brain : MonoBehaviour
{
	public enum BrainState
	{
		AvoidWall,
		Idle
	}

	public BrainState CurrentBrainState = BrainState.Idle;

	private CycleParameters cycleParameters;
	private CycleAI cycleAI;

	public PlayerData PlayerData
	{
		get { return cycleParameters.PlayerData; }
	}

	void Awake()
	{
		cycleParameters = GetComponent<CycleParameters>();
		cycleAI = GetComponent<CycleAI>();
	}

	void Update()
	{
		if (CurrentBrainState == BrainState.AvoidWall)
		{
			cycleAI.ForceAITurn(cycleParameters.MoveCycleDigitally);
		}
	}
}
