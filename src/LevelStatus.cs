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
	/// <summary>
	/// Seconds the level stays after a round has ended.
	/// </summary>
	public float endOfRoundDelay = 3f;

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
	/// players after, spawns a cycle for each at the level's TRaceONTeams and starts play. The
	/// teams are kept from round to round, so their stats add up; the AI players are new each round,
	/// named and coloured as GUIMainConfig gives names and colours.
	/// </summary>
	public IEnumerator CreateLevelGameGroup(GameGroupData gameGroup)
	{
		isSpawning = true;
		GameManager manager = GameManager.Instance;
		GUIMainConfig config = GUIMainConfig.Instance;
		Object[] levelTeams = FindObjectsOfType(typeof(TRaceONTeam));

		while (gameGroup.TeamCount > manager.TeamCount)
		{
			gameGroup.RPCDeleteTeam(gameGroup.GetTeamByIndex(gameGroup.TeamCount - 1).UniqueID);
		}
		while (gameGroup.TeamCount < manager.TeamCount)
		{
			gameGroup.CreateTeam(string.Format("Team {0}", gameGroup.TeamCount + 1));
		}

		int colorIndex = 0;
		for (int t = 0; t < manager.TeamCount; t++)
		{
			TeamData team = gameGroup.GetTeamByIndex(t);
			team.TeamMembers.Clear();
			team.IsPlayersTeam = t == 0;
			team.HasAlivePlayers = true;
			team.Stats.AddSession();
			team.Stats.PlayTimeAdded = false;
			team.TRaceONTeam = (TRaceONTeam)levelTeams[t % levelTeams.Length];
			Transform spawn = team.TRaceONTeam.transform;

			for (int c = 0; c < manager.TeamSize; c++)
			{
				PlayerData member = manager.PlayerSelfData;
				if (t > 0 || c > 0)
				{
					// The player's own colour is left to the player.
					Color color = config.defaultColors[colorIndex++ % config.defaultColors.Length];
					if (color.Equals(member.WallColor))
					{
						color = config.defaultColors[colorIndex++ % config.defaultColors.Length];
					}
					member = new PlayerData(UniqueIDManager.Instance.NewUniqueID(), config.PullName(), color);
					member.IsPlayerAI = true;
				}
				// The player's own cycle drives by them too once the player is switched to AI.
				member.DifficultyLevel = manager.DifficultyLevel;
				member.ProactiveLevel = manager.ProactiveLevel;
				member.IsAlive = true;
				member.Stats.PlayTimeAdded = false;
				gameGroup.JoinTeam(team, member);

				Transform cycle = (Transform)Instantiate(member.VehiclePrefab, spawn.position + spawn.right * (c * cycleSpacing), spawn.rotation);
				CycleParameters cycleParameters = (CycleParameters)cycle.GetComponent(typeof(CycleParameters));
				cycleParameters.RPCPullCycleInformation(gameGroup.UniqueID, t, c);

				yield return new WaitForSeconds(spawnInterval);
			}
			team.IsSpawning = false;
		}

		log.DebugFormat("Spawned {0} teams in {1}", gameGroup.TeamCount, levelData.shortName);
		isSpawning = false;
		gameGroup.StartPlayingInLevel();
		if (GUIMainConfig.Instance.selectedGameType == GUIMainConfig.GameType.Tutorial)
		{
			TutorialStateManager.Instance.StartLevel();
		}
	}

	/// <summary>
	/// Ends a round once no more than one team has a rider left (none, when a single team plays),
	/// outside the tutorial, which ends its rounds itself. A team out of riders has its play time
	/// recorded.
	/// </summary>
	void Update()
	{
		if (GUIMainConfig.Instance.selectedGameType == GUIMainConfig.GameType.Tutorial)
		{
			foreach (GameGroupData gameGroup in new List<GameGroupData>(gameGroups))
			{
				if (gameGroup.IsPlaying && gameGroup.IsSpawningFinished && !TutorialStateManager.Instance.CheckStillPlaying(this, gameGroup))
				{
					FinishRound(gameGroup, string.Format("{0} finished", levelData.fullName));
					gameGroup.FinishTutorialLevel();
				}
			}
			return;
		}
		foreach (GameGroupData gameGroup in new List<GameGroupData>(gameGroups))
		{
			if (!gameGroup.IsPlaying || !gameGroup.IsSpawningFinished)
			{
				continue;
			}
			int teamsAlive = 0;
			TeamData winner = null;
			foreach (TeamData team in gameGroup)
			{
				team.HasAlivePlayers = false;
				foreach (PlayerData member in team.TeamMembers)
				{
					if (member.IsAlive)
					{
						team.HasAlivePlayers = true;
					}
				}
				if (team.HasAlivePlayers)
				{
					teamsAlive++;
					winner = team;
				}
				else
				{
					team.Stats.AddPlayTime(gameGroup.TimePlayingInGame);
				}
			}
			if (teamsAlive < Mathf.Min(2, gameGroup.TeamCount))
			{
				FinishRound(gameGroup, winner == null ? "No one survived this round!" : string.Format("{0} wins the round!", winner.TeamName));
			}
		}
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
		foreach (GameGroupData gameGroup in new List<GameGroupData>(gameGroups))
		{
			FinishRound(gameGroup, reason);
		}
	}

	/// <summary>
	/// Shows the reason, stops the cycles and finishes the game group's round; a single-player
	/// session goes on as SinglePlayerStateManager decides, any other game returns to the startup
	/// level after endOfRoundDelay.
	/// </summary>
	private void FinishRound(GameGroupData gameGroup, string reason)
	{
		log.InfoFormat("{0} finished in {1}: {2}", gameGroup, levelData.shortName, reason);
		GUISystemMessages.Instance.ShowGameMessage(reason);
		// The cycles stop where they are, so nothing crashes into the finished round's figures.
		foreach (TeamData team in gameGroup)
		{
			foreach (PlayerData member in team.TeamMembers)
			{
				if (member.CycleParameters != null)
				{
					member.CycleParameters.MoveCycleDigitally.IgnoreLocalMotion++;
				}
			}
		}
		float levelTime = gameGroup.TimePlayingInGame;
		gameGroup.GameFinished();
		if (SinglePlayerStateManager.Instance.IsSessionRunning)
		{
			PlayerData player = GameManager.Instance.PlayerSelfData;
			SinglePlayerStateManager.Instance.LevelFinished(gameGroup, player.Team != null && player.Team.HasAlivePlayers, levelTime);
		}
		else
		{
			StartCoroutine(LoadStartupLevel());
		}
	}

	private IEnumerator LoadStartupLevel()
	{
		yield return new WaitForSeconds(endOfRoundDelay);
		Application.LoadLevel(GameManager.Instance.StartupLevel);
	}
}
