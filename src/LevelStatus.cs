using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One per level scene: registers itself by its LevelData and runs the game groups playing in it.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class LevelStatus : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(LevelStatus));

	private static Dictionary<LevelData, LevelStatus> levels = new Dictionary<LevelData, LevelStatus>();

	public LevelData levelData;
	public CameraManager cameraManager;
	public NetworkView[] genericNetworkViews;
	public PowerUp[] powerUps;
	public float HUD_messageTimeout = 3f;
	public float spawnInterval = 0.5f;
	public float cycleSpacing = 5f;

	private List<GameGroupData> gameGroups = new List<GameGroupData>();
	private bool isSpawning;

	void Awake()
	{
		// A reloaded level replaces the destroyed status of its previous load.
		levels[levelData] = this;
	}

	/// <summary>
	/// Throws KeyNotFoundException until the level has woken; a status whose scene has been
	/// unloaded equals null.
	/// </summary>
	public static LevelStatus GetLevelByData(LevelData data)
	{
		return levels[data];
	}

	public CameraManager CameraManager
	{
		get { return cameraManager; }
	}

	/// <summary>
	/// True while CreateLevelGameGroup spawns cycles.
	/// </summary>
	public bool IsSpawning
	{
		get { return isSpawning; }
	}

	public void AddGameGroup(GameGroupData gameGroup)
	{
		if (!gameGroups.Contains(gameGroup))
		{
			gameGroups.Add(gameGroup);
		}
	}

	public void RemoveGameGroup(GameGroupData gameGroup)
	{
		gameGroups.Remove(gameGroup);
	}

	/// <summary>
	/// Fills GameManager.TeamCount teams of GameManager.TeamSize, the local player first and AI
	/// players after, spawns a cycle for each at the level's TRaceONTeams and starts play.
	/// </summary>
	public IEnumerator CreateLevelGameGroup(GameGroupData gameGroup)
	{
		isSpawning = true;
		GameManager manager = GameManager.Instance;
		Object[] levelTeams = FindObjectsOfType(typeof(TRaceONTeam));

		gameGroup.ClearTeams();
		for (int t = 0; t < manager.TeamCount; t++)
		{
			gameGroup.CreateTeam(string.Format("Team {0}", t + 1));
			TeamData team = gameGroup.GetTeamByIndex(t);
			team.TRaceONTeam = (TRaceONTeam)levelTeams[t % levelTeams.Length];
			Transform spawn = team.TRaceONTeam.transform;

			for (int c = 0; c < manager.TeamSize; c++)
			{
				PlayerData member = manager.PlayerSelfData;
				if (t > 0 || c > 0)
				{
					member = new PlayerData(UniqueIDManager.Instance.NewUniqueID(), string.Format("AI {0}-{1}", t + 1, c + 1), Color.red);
					member.IsPlayerAI = true;
					member.DifficultyLevel = manager.DifficultyLevel;
					member.ProactiveLevel = manager.ProactiveLevel;
				}
				member.IsAlive = true;
				gameGroup.JoinTeam(team, member);

				Transform cycle = (Transform)Instantiate(member.VehiclePrefab, spawn.position + spawn.right * (c * cycleSpacing), spawn.rotation);
				CycleParameters cycleParameters = (CycleParameters)cycle.GetComponent(typeof(CycleParameters));
				cycleParameters.RPCPullCycleInformation(gameGroup.UniqueID, t, c);

				yield return new WaitForSeconds(spawnInterval);
			}
		}

		log.DebugFormat("Spawned {0} teams in {1}", gameGroup.TeamCount, levelData.shortName);
		isSpawning = false;
		gameGroup.StartPlayingInLevel();
	}

	public void EndGameMaxHitPointsReached()
	{
		EndGame("No hit points left!");
	}

	public void EndGameNotMovingForward()
	{
		EndGame("Stopped moving forward!");
	}

	public void EndGameNoFragmentsLeft()
	{
		EndGame("No fragments left!");
	}

	/// <summary>
	/// Shows the reason and finishes every game group in this level.
	/// </summary>
	private void EndGame(string reason)
	{
		GUISystemMessages.Instance.ShowGameMessage(reason);
		foreach (GameGroupData gameGroup in new List<GameGroupData>(gameGroups))
		{
			gameGroup.GameFinished();
		}
	}
}
