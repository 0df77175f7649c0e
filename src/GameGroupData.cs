using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  GameGroupData is used to synchronise Network-Data for a set of players
///  that define a GameGroup.
///  </summary>
[RequireComponent(typeof(NetworkView))]
public class GameGroupData : MonoBehaviour {
	private static readonly JCsLogger log =	new JCsLogger(typeof(GameGroupData));

	private int uniqueID;
    /// ID of the play-session per game-group.
    /// <see cref="WebAccess.RegisterPlaySession(GUIMainConfig.GameType, int?)"/>
	private int playSessionPerGameGroupID;
	public string gameGroupName = "GameGroup";
	private float timeGameGroupStarted;
	public float maxWaitTimeForPlayers = 15;
	private float timeWaitingForPlayers = 0;
	public int minPlayersForForcePlay = 3;
	public bool individualWinners = true;
	private bool isLoading = false;
	private bool isPlaying = false;
	private bool isSpawningFinished = false;
	private bool isServerWaitingForPlayers = false;
	
	/// STATS-START
	private int roundCount = 0;
	public LevelData currentLevel;
	private LevelDataInstance []levelDataInstances;
	public LevelData[] tutorialLevels;
	private LevelData lastCurrentLevel;
	public LevelData[] levels;

	private int teamsWithPlayers = 0;
	private int totalPlayerCount = 0;
	private float timePlaying = 0;
	private float timeLevelStarted = 0;
    // STATS-END	
	
	private Dictionary<int, TeamData> teamsByIDs = new Dictionary<int, TeamData>(4);
	private List<TeamData> teams = new List<TeamData>(4);
	private List<PlayerData> players = new List<PlayerData>();
	private Dictionary<int, GameObject> collectedPowerUps = new Dictionary<int, GameObject>(10);
	private List<Transform> powerUpsOnField = new List<Transform>();
	private GenericChunkGroupManager genericChunkGroupManager = new GenericChunkGroupManager();
	private bool isGameFinished = false;
	public const float TRACK_TILE_LENGTH = 100f;

	public List<Transform> PowerUpsOnField { get { return powerUpsOnField; } }
	public GenericChunkGroupManager GenericChunkGroupManager { get { return genericChunkGroupManager; } }
	public bool IsGameFinished { get { return isGameFinished; } }

    public int UniqueID
    {
		get
		{
			return uniqueID;
		}
		set
		{
			uniqueID = value;
		}
	}

	public string GameGroupName {
		get {
			return gameGroupName;
		}
	}

    public float MaxWaitTimeForPlayers
    {
        get
        {
            return maxWaitTimeForPlayers;
        }
    }

    public int PlaySessionPerGameGroupID
    {
        get
        {
            return playSessionPerGameGroupID;
        }
    }

    public bool IndividualWinners
    {
        get
        {
            return individualWinners;
        }
    }

    public List<PlayerData> Players
    {
        get
        {
            return players;
        }
    }

    /// <summary>
    /// Returns all players who have a team
    /// </summary>
    public List<PlayerData> PlayersInTeams {
		get
		{
			List<PlayerData> playersInTeams = new List<PlayerData>();
			
			foreach (TeamData team in teams) {
				playersInTeams.AddRange(team.TeamMembers);
			}
			
			return playersInTeams;
		}
	}
	
	/// STATS-START	
	public float TimeOfGameGroup {
		get
		{
			return Time.realtimeSinceStartup - timeGameGroupStarted;
		}
	}
	
	public float TimeWaitingForPlayers {
		get
		{
			// A zero start time is the "not waiting" marker set by
			// RPCSetTimeWaitingForPlayers(false).
			if (timeWaitingForPlayers == 0) {
				return 0;
			}
			
			return Time.realtimeSinceStartup - timeWaitingForPlayers;
		}
	}
	
	public void PowerUpCollected(int instanceID, GameObject pu) {
		log.DebugFormat("Collected Power Up {0}", instanceID);
		// Storing under the instance ID makes the power-up unavailable until ResetPowerUps; a
		// repeat collection just overwrites the entry.
		collectedPowerUps[instanceID] = pu;
	}
	
	public bool IsPowerUpAvailable(int instanceID) {
		log.DebugFormat("Power Up {0} available?: {1}", instanceID, !collectedPowerUps.ContainsKey(instanceID));
		return !collectedPowerUps.ContainsKey(instanceID);
	}
	
	public void ResetPowerUps() {
		log.DebugFormat("Resetting power ups to make them available again");
		collectedPowerUps.Clear();
	}

	public bool IsLoading {
		get
		{
			return isLoading;
		}
	}
	
	public bool IsPlaying {
		get
		{
			return isPlaying;
		}
	}

    public bool IsSpawningFinished {
		get
		{
            return isSpawningFinished;
		}
	}

    public bool IsServerWaitingForPlayers {
		get
		{
			return isServerWaitingForPlayers;
		}
		set
		{
			isServerWaitingForPlayers = value;
		}
	}

	public int RoundCount 
	{
		get 
		{
			return roundCount;
		}
	}

	/// <summary>
	/// Reading uses currentLevel.levelID while writing indexes levels, so these agree only while
	/// each level's levelID equals its position in levels.
	/// </summary>
	public int CurrentLevelIndex
	{
		get
		{
			return currentLevel.levelID;
		}
		set
		{
			currentLevel = levels[value];
		}
	}
	
	public LevelData CurrentLevel 
	{
		get 
		{
			return currentLevel;
		}
		set 
		{
			currentLevel = value;	
		}
	}
	
	public LevelDataInstance CurrentLevelInstance 
	{
		get {
			// levelDataInstances was built one-to-one from levels in Awake, so the same index
			// selects the matching instance.
			return levelDataInstances [CurrentLevelIndex];
		}
	}
	
	public LevelDataInstance[] Levels {
		get {
			return levelDataInstances;
		}
	}

	public int TeamsWithPlayers 
	{
		get 
		{
			return teamsWithPlayers;	
		}
	}
	
	public int TotalPlayerCount 
	{
		get 
		{
			return totalPlayerCount;	
		}
	}
	
	public float TimePlaying 
	{
		get 
		{
			return timePlaying;
		}
	}
	
	public float TimePlayingInGame
	{
		get
		{
			return Time.realtimeSinceStartup - timeLevelStarted;
		}
	}


	/// STATS-END

    public JCsNetwork NetworkAccess
    {
        get
        {
            return networkAccess;
        }
    }

    /// <summary>
    /// Manages time-scales of the current GameGroup.
    /// </summary>
    public TimeManager TimeManager
    {
        get
        {
            return timeManager;
        }
    }

    /// <summary>
    /// Manages every CrashPosition of every player's CycleParameters.
    /// </summary>
    public CollisionManager CollisionManager
    {
        get
        {
            // Created on first access, so the manager is only built when collisions are actually
            // needed.
            if (collisionManager == null)
            {
                collisionManager = new CollisionManager(this);
            }

            return collisionManager;
        }
    }

	private void Awake()
	{
		timeGameGroupStarted = Time.realtimeSinceStartup;
		
		// create local level-datas used for voting.
		levelDataInstances = new LevelDataInstance[levels.Length];
		
		for (int i = 0; i < levels.Length; i++) {
			levelDataInstances[i] = new LevelDataInstance(levels[i]);
		}
		
		// all game groups are handled by the master server without destroying it
        DontDestroyOnLoad(gameObject);
	}

    public JCsNetwork networkAccess;
    public TimeManager timeManager;
    private CollisionManager collisionManager;

    public void RenameGameGroup(string newName)
    {
		if (NetworkManager.Instance.IsStandaloneServer)
        {
            log.Fatal("Cannot call RenameGameGroup on standalone server!");
            throw new ApplicationException("Cannot call RenameGameGroup on standalone server!");
        }

		// Renaming to the same name sends nothing to the other peers.
		if (!GameGroupName.Equals(newName)) {
			RPCRenameGameGroup(newName);
			networkView.RPC("RPCRenameGameGroup", RPCMode.Others, newName);
		}
    }

    [RPC]
    public void RPCRenameGameGroup(string newName)
    {
        gameGroupName = newName;
    }

    public void JoinGameGroup()
    {
        if (NetworkManager.Instance.IsNetworkActive)
        {
            networkView.RPC("RPCJoinGameGroupServer", RPCMode.Server);
        }
    }

    [RPC]
    public void RPCJoinGameGroupServer(NetworkMessageInfo info)
    {
    }

    [RPC]
    public void RPCJoinGameGroup(int playerID)
    {
		PlayerData player = NetworkManager.Instance.GetPlayer(playerID);
		if (player == null) {
            log.DebugFormat("{0}.RPCJoinGameGroup({1}) failed because player was not found", name, playerID);
			return;
		}

		
		// Adding the same player twice leaves two entries in players, as List.Add does not check
		// for duplicates.
		players.Add(player);
		player.GameGroup = this;
		player.ClearPowerUps();
		// non-spectators need to select a team!

		// GSPsvr will notify GUIGameGroup of event
		
		if (GameManager.Instance.PlayerSelfData.Equals(player)) 
		{
			// player self has joined this gamegroup!
			GameManager.Instance.CurrentGameGroup = this;
		}
    }

    private IEnumerator SendLeaveGameGroupDelayed(PlayerData player)
    {
        // Network.connections counts active connections; the loop polls every 50 ms until at most
        // one remains before sending the buffered leave message.
        while (Network.connections.Length > 1)
        {
            // NETWORK-BUGFIX: Wait until all players have left... avoid wrongly attached RPCs
            yield return new WaitForSeconds(0.05f);
        }

        // OthersBuffered keeps this message so that peers connecting later also see the player
        // removed.
        networkView.RPC("RPCLeaveGameGroup", RPCMode.OthersBuffered, player.UniqueID);
    }

    [RPC]
    public void RPCLeaveGameGroup(int playerID)
    {
		PlayerData player = NetworkManager.Instance.GetPlayer(playerID);
		if (player != null) {
            player.IsReadyToPlay = false;
			players.Remove(player);
			player.GameGroup = null;
		}
        else
        {
            log.WarnFormat("Could not resolve player {0}", playerID);
            return;
        }

		// GSPsvr will notify GUIGameGroup of event
	}

	public void RegisterLevelVote(int levelID) 
	{
        networkView.RPC("RPCRegisterLevelVoteServer", RPCMode.Server, levelID, GameManager.Instance.PlayerSelfData.UniqueID);
	}

    /// <summary>
    /// Called by GUIGameGroup
    /// </summary>
    [RPC]
    public void RPCRegisterLevelVoteServer(int levelID, int playerID)
    {
    }

    /// <summary>
    /// Indicates that a dedicated GSPsvr server chose this level
    /// for a session-play.
    /// <seealso cref="LevelData.levelID"/>
    /// </summary>
    [RPC]
    public void RPCRegisterLevelVote(int levelID, int playerID)
    {
        PlayerData player = NetworkManager.Instance.GetPlayer(playerID);
        if (player == null)
        {
            log.WarnFormat("Could not resolve player {0}", playerID);
            return;
        }

        // A negative levelID means the player withdraws a vote; a non-negative one must lie inside
        // levelDataInstances.
        if (levelID >= 0)
        {
            if (!IsValidIndex(levelDataInstances, levelID))
            {
                log.WarnFormat("Could not resolve level {0}", levelID);
                return;
            }
            levelDataInstances[levelID].AddPlayerVote(player);
        }
        else if (player.VotedLevel != null)
        {
            player.VotedLevel.RemovePlayerVote(player);
        }
	}

    private static bool IsValidIndex(ICollection items, int index)
    {
        return items != null && index >= 0 && index < items.Count;
    }

	
	/// <summary>
    /// This needs to be called on new-joining players in a server-game-group
	/// </summary>
	[RPC]
	public void RPCSetCurrentLevel(int levelID)
	{
        if (!IsValidIndex(levels, levelID))
        {
            log.WarnFormat("Could not resolve level {0}", levelID);
            return;
        }
        CurrentLevelIndex = levelID;
	}

	public TeamData GetTeamByIndex(int index)
	{
		return teams[index];
	}

	/// <summary>
	/// Returns null and logs every known team when the ID is not found; callers must handle null.
	/// </summary>
	public TeamData GetTeam(int uniqueID)
	{
		if (teamsByIDs.ContainsKey(uniqueID))
		{
			return teamsByIDs[uniqueID];
		}
		string knowledge = ""; 
		foreach (int key in teamsByIDs.Keys) {
			knowledge += String.Format("{0}: {1}, ", key, teamsByIDs[key]);
		}
		log.ErrorFormat("Could not resolve teamID {0}, available teams: {1}", uniqueID, knowledge);
		return null;
	}

	public int TeamCount {
		get
		{
			return teams.Count;
		}
	}

	public void AddTeam(TeamData team)
	{
		// Teams with an ID already present are ignored, which keeps teams and teamsByIDs holding
		// the same set.
		if (!teamsByIDs.ContainsKey(team.UniqueID))
		{
			teams.Add(team);
			teamsByIDs[team.UniqueID] = team;
		}
	}

	public IEnumerator<TeamData> GetEnumerator()
	{
		return teams.GetEnumerator();
	}

	/// <summary>
	/// Returns a new list so callers can iterate while teams change.
	/// </summary>
	public List<TeamData> TeamsCopy
	{
		get
		{
			return new List<TeamData>(teams);
		}
	}

	public void ClearTeams()
	{
		teams.Clear();
		teamsByIDs.Clear();
	}

	public void ClearPlayers()
	{
		// not supported
	}
    
    /// <summary>
    /// Starts a single player-game in testplay-mode.
    /// </summary>
	public void StartTutorialLevel ()
	{
		// The multiplayer level is kept so FinishTutorialLevel can restore it afterwards.
		lastCurrentLevel = currentLevel;
		currentLevel = tutorialLevels [(int) TutorialStateManager.Instance.CurrentTutorialLevel];

        // non-multiplayer, offline only
        StartGame(true);

        WebAccess.Instance.RegisterPlaySession(GUIMainConfig.Instance.selectedGameType, null);
	}

	public void FinishTutorialLevel()
	{
		currentLevel = lastCurrentLevel;
	}
	
    /// <summary>
    /// Starts a session-play either in multiplayer mode (all current game-group members) 
    /// or in single-player mode.
    /// </summary>
    public void StartGame(bool doActivateCycles)
    {
        log.Debug("Starting game...");
        isGameFinished = false;

        if (NetworkManager.Instance.IsNetworkActive)
        {
            // since our level has changed, reset existing RPCs in groups
            log.Debug("Removing old buffered RPCs");
            // Buffered RPCs in the level group belong to the previous level and would otherwise be
            // replayed to peers joining the new one.
            Network.RemoveRPCsInGroup(NetworkManager.Instance.CurrentLevelGroup);

            log.Debug("Loading level via RPC");
            networkView.RPC("RPCServerIWantToPlay", RPCMode.Server);

            // actually loading the level is triggered by RPCServerIWantToPlay() if 
            // enough player are ready
            return;
        }
        log.Debug("Loading level directly");
        LoadLocalLevel(doActivateCycles);
        isPlaying = true;
    }


	public void InitializeLevel()
	{
		StartCoroutine(RegisterWithLevel());
	}
	
	
	/// <summary>
	/// Registration retries once per frame until LevelStatus knows the level; GetLevelByData throws
	/// KeyNotFoundException while it is not ready, and there is no upper limit on tries.
	/// </summary>
	private IEnumerator RegisterWithLevel() {
        // delayed world synchronization - wait for level to be loaded
        yield return new WaitForEndOfFrame();

		int tryCount = 0;
		bool done = false;
        LevelStatus level = null;
        while (!done)
        {
            yield return new WaitForEndOfFrame();

            try
            {
                level = LevelStatus.GetLevelByData(CurrentLevel);
                level.AddGameGroup(this);

                done = true;
            }
            catch (KeyNotFoundException keyNotFoundException)
            {
                tryCount++;
                Debug.LogWarning(String.Format("Waited for {0} frames to register {1} ({2})", tryCount, CurrentLevel, keyNotFoundException.Message));
            }
        }

        // Only offline games other than TestPlay create the level's game group here; networked
        // games do it elsewhere.
        if (!NetworkManager.Instance.IsNetworkActive && GUIMainConfig.Instance.selectedGameType != GUIMainConfig.GameType.TestPlay)
        {
            StartCoroutine(level.CreateLevelGameGroup(this));
        }
	}
	
	/// <summary>
	/// GameFinished() will be called on clients and server, if the given
	/// mode has been played out. So, this game group is ready to be deleted.
	/// </summary>
	public void GameFinished()
	{
		// return to previously set time scale
		if ((int) (TimeManager.TimeScale + 0.1f) != 1)
		{
            TimeManager.RPCClientEndBulletTime();
		}

        // after calling GameFinished, no one can join the game anymore
		if (CurrentLevel != null && LevelStatus.GetLevelByData(CurrentLevel) != null)
		{
			LevelStatus.GetLevelByData(CurrentLevel).RemoveGameGroup(this);
		}
		// The teams with a rider left win the round, the others lose it; outside the tutorial, where
		// CycleCollisions records play time too.
		if (GUIMainConfig.Instance.selectedGameType != GUIMainConfig.GameType.Tutorial)
		{
			float levelTime = TimePlayingInGame;
			foreach (TeamData team in teams)
			{
				team.HasAlivePlayers = false;
				foreach (PlayerData member in team.TeamMembers)
				{
					if (member.IsAlive)
					{
						team.HasAlivePlayers = true;
						member.Stats.AddPlayTime(levelTime);
					}
					member.Stats.AddLevelTime(levelTime);
				}
				foreach (PlayerData member in team.TeamMembers)
				{
					if (team.HasAlivePlayers)
					{
						member.Stats.AddWin();
					}
					else
					{
						member.Stats.AddLose();
					}
				}
				team.Stats.AddLevelTime(levelTime);
				if (team.HasAlivePlayers)
				{
					team.Stats.AddPlayTime(levelTime);
					team.Stats.AddWin();
				}
				else
				{
					team.Stats.AddLose();
				}
			}
		}

		isLoading = false;
		isPlaying = false;
		isSpawningFinished = false;
		isGameFinished = true;
		roundCount++;
	}

	/// <summary>
	/// Called when server went offline - so stop playing, but
	/// wait for instruction to restart...
	/// </summary>
	public void ServerDisconnected() 
	{
		isPlaying = false;
		isSpawningFinished = false;
	}

    /// <summary>
    /// Loads the current level.
    /// </summary>
    public void LoadLocalLevel(bool doActivateCycles)
    {
        // Application.LoadLevel here is treated as finishing before the next line, so isLoading is
        // set back to false straight away.
        isLoading = true;

        log.DebugFormat("Loading level {0}", CurrentLevel.fullName);
        JCsProfilerMethod profilerCall = JCsProfiler.Instance.StartCallStopWatch("GUIMainConfig", gameObject.name, "LoadLocalLevel");

        if (doActivateCycles)
        {
            GUIMainConfig.Instance.ActivateCycles();
        }

        Application.LoadLevel(CurrentLevel.fileName);

        profilerCall.CallIsFinished();

        log.DebugFormat("Level {0} loaded", CurrentLevel.fullName);

        isLoading = false;
        InitializeLevel();
    }

    /// <summary>
    /// Called by each of the GameGroup players (local player is invoking this).
    /// </summary>
    [RPC]
    public void RPCServerIWantToPlay(NetworkMessageInfo info)
    {
    }

	/// <summary>
	/// Counts only players who are in a team; spectators in players but outside a team are ignored
	/// for readiness.
	/// </summary>
	private void CheckReadyForPlaying(PlayerData player, bool hasLeftTeam)
	{
		int readyCount = 0, forcePlayCount = 0, playerCount = 0;
		foreach (TeamData team in teams)
		{
			foreach (PlayerData member in team.TeamMembers)
			{
				playerCount++;
				if (member.IsReadyToPlay)
					readyCount++;
				if (member.WantsForcePlay)
					forcePlayCount++;
			}
		}

		log.DebugFormat("Players ready {0}; player count {1}; want force play {2}", readyCount, playerCount, forcePlayCount);

		// if enough players are sure to play, remove others from their teams and start game.
		if (forcePlayCount >= minPlayersForForcePlay)
		{
			// ready-count will change, so we recount it.
			playerCount = 0;
			readyCount = 0;

            // need to recount team-size because some members might leave
			foreach (TeamData team in teams)
			{			
				foreach (PlayerData member in new List<PlayerData>(team.TeamMembers))
				{
					if (!member.IsReadyToPlay)
					{
						// Passing a null team means "leave to spectators"; JoinTeam turns that
						// into team ID 0.
						JoinTeam(null, member);
					}
					else
					{
						playerCount++;
						readyCount++;
					}
				}
			}
		}

		// if there's a counter-willing player, reset time, so all are given same chance
		if (readyCount < minPlayersForForcePlay)
		{
			RPCSetTimeWaitingForPlayers(false);
			NetworkAccess.RPCToAll(networkView, "RPCSetTimeWaitingForPlayers", false);
		}

		NetworkAccess.RPCToAll(networkView, "RPCNotifyPlayersServerWaiting", (readyCount > 0));
	
		// With no players in any team, playerCount and readyCount are both zero, so this condition
		// holds and a load is started.
		if (readyCount == playerCount)
		{
			// set waiting time back to zero, so next time we'll just play
			RPCSetTimeWaitingForPlayers(false);
			NetworkAccess.RPCToAll(networkView, "RPCSetTimeWaitingForPlayers", false);

			string msg = String.Format("Game is {0} starting!!!", forcePlayCount >= minPlayersForForcePlay ? "(forced)" : "");
			GUIChatManager.Instance.SendGameMessage(this, msg);

			
			// The server runs the load locally as a coroutine, since an RPC sent to "all in level"
			// is not relied on to reach the sender itself.
			StartCoroutine(RPCLoadLevel(CurrentLevelIndex));
			
			log.DebugFormat("Sending to all in {0} players in level: RPCLoadLevel({1})",
			                NetworkAccess.PlayerPlayingCount, CurrentLevelIndex);
			
			NetworkAccess.RPCToAllInLevel(networkView, "RPCLoadLevel", CurrentLevelIndex);
			
			// reset ready state and power-ups for next round
			foreach (TeamData team in teams)
			{			
				foreach (PlayerData member in team.TeamMembers)
				{
					member.IsReadyToPlay = false;
					member.WantsForcePlay = false;
					NetworkAccess.RPCToAll(networkView, "RPCSetReadyToPlay", member.UniqueID, member.IsReadyToPlay, member.WantsForcePlay);
					foreach (PowerUp.PowerUpType powerUp in member.AvailablePowerUps)
					{
						NetworkAccess.RPCToAll(networkView, "RPCSetPowerUpCount", member.UniqueID, (int) powerUp, member.PowerUpCount(powerUp));
					}
				}
			}

			networkView.RPC("RPCIsServerPlaying", RPCMode.All, true);
		}
		else {
			// set waiting time for later judgement (but only for progressing clients, who just clicked ready)
			if (readyCount >= minPlayersForForcePlay && timeWaitingForPlayers == 0) {
				RPCSetTimeWaitingForPlayers(true);
				NetworkAccess.RPCToAll(networkView, "RPCSetTimeWaitingForPlayers", true);
			}
			
			// GSPsvr is notifying her players about each others response - waiting
			string msg = String.Format("{0} is ready - now {1} of {2} players agreed to start session!", player.PlayerName, readyCount, playerCount);
			if (forcePlayCount > 0) {
				msg = String.Format("{0} really wants to play - {1} of {2} are ready, {3} want force-play, {4} more and you'll start with those who are ready (others will leave their teams but can join in later)", 
				                    player.PlayerName, readyCount, playerCount, forcePlayCount, minPlayersForForcePlay - forcePlayCount);
			}

			// a player, who left his team was ready: no force, but reset
			if (hasLeftTeam) {
				msg = String.Format("{0} has changed team-membership and needs to hit play again - {1} of {2} players agreed to start session!", player.PlayerName, readyCount, playerCount);
			}
			
			GUIChatManager.Instance.SendGameMessage(this, msg);
		}
	}

	[RPC]
	public void RPCSetTimeWaitingForPlayers(bool startTicking) 
	{
		// Zero means "not waiting"; TimeWaitingForPlayers relies on that and then reports 0
		// instead of a time span.
		timeWaitingForPlayers = startTicking ? Time.realtimeSinceStartup : 0;
	}

    
    /// <summary>
    /// Only a client whose current game group is this one tells the server the level is loaded.
    /// </summary>
    private void OnNetworkLoadedLevel()
    {
		if (!NetworkManager.Instance.IsStandaloneServer &&
		    this == GameManager.Instance.CurrentGameGroup) {
        	networkView.RPC("RPCServerLoadedLevel", RPCMode.Server);
		}
    }
    
    [RPC]
    public void RPCNotifyPlayersServerWaiting(bool isWaiting) {
		isServerWaitingForPlayers = isWaiting;
	}
	
	[RPC]
	public void RPCSetReadyToPlay(int playerID, bool isReadyToPlay, bool wantsForcePlay)
	{
		PlayerData player = NetworkManager.Instance.GetPlayer(playerID);
		if (player == null) {
			log.WarnFormat("Could not find player {0}", playerID);
			return;
		}
		
		// Any change in readiness also drops the player's power-ups; counts are resent separately
		// through RPCSetPowerUpCount.
		player.ClearPowerUps();
		player.IsReadyToPlay = isReadyToPlay;
		player.WantsForcePlay = wantsForcePlay;
        log.DebugFormat("Setting readyToPlay for {0} to {1}", player.PlayerName, isReadyToPlay);
	}
	
	[RPC]
	public void RPCSetPowerUpCount(int playerID, int powerUpType, int powerUpCount)
	{
		PlayerData player = NetworkManager.Instance.GetPlayer(playerID);
		if (player == null) {
			log.WarnFormat("Could not find player {0}", playerID);
			return;
		}
		PowerUp.PowerUpType type = (PowerUp.PowerUpType) powerUpType;
		
		player.SetPowerUpCount(type, powerUpCount);
	}


	[RPC]
	public void RPCServerLoadedLevel(NetworkMessageInfo info)
	{
	}
	

	/// This needs to be called on new-joining clients, as static NetworkViews need to be resolved once.
	[RPC]
	public void RPCUpdateNetworkViewIDs(NetworkViewID levelViewID, NetworkViewID cameraManagerViewID) 
	{
        log.DebugFormat("RPCUpdateNetworkViewIDs({0}, {1})", levelViewID, cameraManagerViewID);
		LevelStatus level = LevelStatus.GetLevelByData(CurrentLevel);
		CameraManager cameraManager = level.CameraManager;
		
		level.networkView.viewID = levelViewID;
        cameraManager.networkView.viewID = cameraManagerViewID;
	}

	/// This needs to be called on new-joining clients, as static NetworkViews need to be resolved once.
	[RPC]
	public void RPCUpdateGenericNetworkViewIDs(int networkViewIndex, NetworkViewID viewID) 
	{
		log.DebugFormat("RPCUpdateGenericNetworkViewIDs({0}, {1})", networkViewIndex, viewID);
		LevelStatus level = LevelStatus.GetLevelByData(CurrentLevel);
		if (!IsValidIndex(level.genericNetworkViews, networkViewIndex)) {
			log.WarnFormat("Could not resolve generic network view {0}", networkViewIndex);
			return;
		}
		 
		level.genericNetworkViews[networkViewIndex].networkView.viewID = viewID;
	}

	/// This needs to be called on new-joining clients, as static (initially hidden) PowerUps have no NetworkViews at all.
	[RPC]
	public void RPCUpdatePowerUpNetworkViewIDs(int powerUpIndex, NetworkViewID viewID) 
	{
		log.DebugFormat("RPCUpdatePowerUpNetworkViewIDs({0}, {1})", powerUpIndex, viewID);
		LevelStatus level = LevelStatus.GetLevelByData(CurrentLevel);
		if (!IsValidIndex(level.powerUps, powerUpIndex)) {
			log.WarnFormat("Could not resolve power up {0}", powerUpIndex);
			return;
		}
		
		level.powerUps[powerUpIndex].networkView.viewID = viewID;
	}
	
	[RPC]
	public void RPCIsServerPlaying(bool serverPlaying) {
		isPlaying = serverPlaying;

        // Stopping play also clears the spawn flag, so the next round waits for spawning again.
        if (!isPlaying)
        {
            isSpawningFinished = false;
        }
	}
	
	[RPC]
	public void RPCUpdateGeneralGameStats(int roundCount, float timeOfGameGroup) {
		this.roundCount = roundCount;
		// The start time is rebuilt from the sender's elapsed time, e.g. 120 seconds reported at a
		// local 500 seconds gives a start of 380, so TimeOfGameGroup matches across peers.
		this.timeGameGroupStarted = Time.realtimeSinceStartup - timeOfGameGroup;
	}
	
	[RPC]
	public void RPCUpdateCurrentGameStats(int teamsWithPlayers, int totalPlayerCount, float timePlaying) {
		this.teamsWithPlayers = teamsWithPlayers;
		this.totalPlayerCount = totalPlayerCount;
		this.timePlaying = timePlaying;
	}
	
	[RPC]
	public void RPCUpdateTeamStats(int teamID, int sessionCount, float levelTime, float playTime, 
	                               int wins, int loses, int tieCount) {
		TeamStats stats = new TeamStats(sessionCount, levelTime, playTime, wins, loses, tieCount);
		TeamData team = GetTeam(teamID);
		if (team == null) {
			return;
		}
		team.Stats = stats;
	}

	

	[RPC]
    public IEnumerator RPCLoadLevel(int level)
    {
        if (!IsValidIndex(levels, level))
        {
            // The level argument indexes levels, not levelDataInstances; a value outside levels
            // ends the coroutine before any state changes, so isLoading stays false.
            log.WarnFormat("Could not resolve level {0}", level);
            yield break;
        }

        isServerWaitingForPlayers = false;

        if (NetworkManager.Instance.IsNetworkActive)
        {
            log.DebugFormat("RPC-Call started: RPCLoadLevel(level={0})", level);
            // NETWORK-BUGFIX buffered rpcs...!?
            Network.SetLevelPrefix(levels[level].levelID + NetworkPrefixes.ACTIVE_GAMEGROUP_START);
        }

        isLoading = true;
        log.DebugFormat("Loading level {0}", level);

        // A standalone server never loads the scene itself; it only runs the bookkeeping and the
        // OnNetworkLoadedLevel broadcast below.
        if (!NetworkManager.Instance.IsStandaloneServer)
        {
            JCsProfilerMethod profilerCall = JCsProfiler.Instance.StartCallStopWatch("GUIMainConfig", gameObject.name, "RPCLoadLevel.LL");
            GUIMainConfig.Instance.ActivateCycles();
            Application.LoadLevel(levels[level].fileName);
            profilerCall.CallIsFinished();
        }

        log.DebugFormat("Level {0} loaded", level);
        InitializeLevel();

        if (NetworkManager.Instance.IsNetworkActive)
        {
            // finished loading - will be sent to server!
            yield return new WaitForEndOfFrame();

            // The extra half second after the end of the frame gives the freshly loaded scene time
            // before every GameObject is told it has loaded.
            yield return new WaitForSeconds(0.5f);

            log.DebugFormat("RPC-Call finished: RPCLoadLevel(level={0})", level);

            // BE AWARE THAT src.BroadcastMessage() will never be heard, so iterate GameObjects via FindObjectsOfType()...
            UnityEngine.Object[] gameObjects = GameObject.FindObjectsOfType(typeof(GameObject));

            int gameObjectCount = gameObjects.Length;
            
            for (int i = 0; i < gameObjectCount; i++)
            {
                GameObject gameObject = (GameObject) gameObjects[i];

                // DontRequireReceiver keeps objects without an OnNetworkLoadedLevel handler from
                // raising an error; this object's own handler then reports to the server.
                gameObject.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
            }
        }


        // Game Group is fully loaded, now wait in "Loading..."-mode until all spawns are completed.
        isLoading = false;
    }

	
	/// player will be created in this game groups level, player-ID is choosen by server
	///
    /// Since the source for CreatePlayer() is on the server, it does not work for LAN gameplay - bug or feature, dunno yet...
	public void DefinePlayer(CycleParameters playerParams)
    {
	    log.Debug("Defining player...");
		
		PlayerData localPlayer = GameManager.Instance.PlayerSelfData;
		playerParams.PlayerData.PlayerName = localPlayer.PlayerName;
		playerParams.PlayerData.WallColor = localPlayer.WallColor;
		playerParams.PullColorFromPlayer();
            
        LevelStatus level = LevelStatus.GetLevelByData(CurrentLevel);

	    level.CameraManager.AttachCamerasToPlayer(playerParams);

	    log.Debug("... player fully defined!");
	}
	
	/// <summary>
	/// Power-ups become available again and the level timer restarts for every round.
	/// </summary>
	public void StartPlayingInLevel() {
		ResetPowerUps();
		timeLevelStarted = Time.realtimeSinceStartup;

		foreach (TeamData team in this)
		{
			foreach (PlayerData member in team.TeamMembers)
			{
				if (member.CycleParameters != null)
				{
					log.DebugFormat("Starting engine for: {0}", member.PlayerName);
					member.CycleParameters.StartEngine();
				}
				else
				{
					log.DebugFormat("Cannot find CycleParameters for: {0}", member.PlayerName);
				}
			}
		}

        if (!NetworkManager.Instance.IsStandaloneServer)
        {
            LevelStatus level = LevelStatus.GetLevelByData(CurrentLevel);
            CameraManager cameras = level.CameraManager;

            cameras.CameraMainFollowSide.enabled = true;
        }

		// Set last, after all engines are started and the camera is enabled.
		isSpawningFinished = true;
	}

	#region Team-Management
	public void CreateTeam(string teamName) 
	{
		if (NetworkManager.Instance.IsNetworkActive && !NetworkManager.Instance.IsStandaloneServer) 
		{
			// uniqueID is given by server
			networkView.RPC("RPCCreateTeamOnServer", RPCMode.Server, teamName);
		}
		else
        {
			// Offline or on a standalone server the team builds its own ID, which is then passed
			// through the same path the server's reply uses.
			TeamData team = new TeamData(teamName);
			RPCCreateTeam(team.UniqueID, team.TeamName);
		}
	}

	[RPC]
	public void RPCCreateTeamOnServer(string teamName, NetworkMessageInfo info) 
	{
	}

	[RPC]
	public void RPCCreateTeam(int teamID, string teamName) {
		TeamData team = new TeamData(teamID, teamName);
		AddTeam(team);
	}

	
	
	public void DeleteTeam(TeamData team) {
		// The team is removed locally at once, before the server hears of it.
		RPCDeleteTeam(team.UniqueID);
		networkView.RPC("RPCDeleteTeamServer", RPCMode.Server, team.UniqueID);
	}

	[RPC]
	public void RPCDeleteTeamServer(int teamID, NetworkMessageInfo info) {
	}

	[RPC]
	public void RPCDeleteTeam(int teamID) {
		TeamData team;
		if (!teamsByIDs.TryGetValue(teamID, out team)) {
			log.WarnFormat("Could not resolve team {0}", teamID);
			return;
		}
		teams.Remove(team);
		teamsByIDs.Remove(teamID);
	}


	
	public void RenameTeam(TeamData team, string newName) {
		if (!team.TeamName.Equals(newName)) {
			RPCRenameTeam(team.UniqueID, newName);
			networkView.RPC("RPCRenameTeamServer", RPCMode.Server, team.UniqueID, newName);
		}
	}

	[RPC]
	public void RPCRenameTeamServer(int teamID, string newName, NetworkMessageInfo info) 
	{
		// nothing to do - only for the server
	}

	[RPC]
	public void RPCRenameTeam(int teamID, string newName) {
		TeamData team;
		if (!teamsByIDs.TryGetValue(teamID, out team)) {
			log.WarnFormat("Could not resolve team {0}", teamID);
			return;
		}
		team.TeamName = newName;
	}


	public void JoinTeam(TeamData team, PlayerData member) {
		if (NetworkManager.Instance.IsNetworkActive)
        {
            // Null maps to team ID 0, the spectator marker that RPCJoinTeam understands.
            int teamID = team == null ? 0 : team.UniqueID;

			if (!NetworkManager.Instance.IsStandaloneServer)
            {
				networkView.RPC("RPCJoinTeamServer", RPCMode.Server, teamID, member.UniqueID);
			}
            else
            {
			    // GSPsvr will respond to server-players with RPCJoinTeam()
                // and to the local player via RPCActionNotAllowed()
            }
		}
		else
		{
			// offline-play, just do it! As RPCJoinTeam does, the player leaves the old team first;
			// a null team leaves the player as a spectator.
			if (member.Team != null) {
				member.Team.TeamMembers.Remove(member);
			}
			if (team != null) {
				team.TeamMembers.Add(member);
			}
	
			member.Team = team;
			member.GameGroup = this;
		}
	}

    /// <summary>
    /// Sorry, but unpaid members cannot change teams.
    /// </summary>
    [RPC]
    public void RPCActionNotAllowed()
    {
        GUISystemMessages.Instance.ShowGameMessage(
            String.Format("Sorry {0}, but only paying members can join teams and play in multiplayer mode!",
            GameManager.Instance.PlayerSelfData.PlayerName));
    }


	[RPC]
	public void RPCJoinTeamServer(int teamID, int playerID) 
	{
		// only for servers...
	}

	[RPC]
	public void RPCJoinTeam(int teamID, int playerID) {
        PlayerData player = NetworkManager.Instance.GetPlayer(playerID);

		if (player == null) {
			log.WarnFormat("Could not resolve player {0}", playerID);
			return;
		}

		// Team ID 0 is the spectator marker and is always accepted; other IDs must already be
		// registered.
		if (teamID != 0 && !teamsByIDs.ContainsKey(teamID)) {
			log.WarnFormat("Could not resolve team {0}", teamID);
			return;
		}
		
        log.DebugFormat("Resolved for joining team {0}", player);
		// Changing team always clears readiness, so a player must confirm again in the new team.
		player.IsReadyToPlay = false;

		if (player.Team != null)
        {
            // The player is removed from the old team first, so membership is never held in two
            // teams at once.
            player.Team.TeamMembers.Remove(player);
            log.DebugFormat("Removed {0} from team {1}...", player, player.Team);
		}
        else
        {
			log.DebugFormat("{0} had no team...", player);
		}
		
        // are we moving back to spectators?
		if (teamID == 0) {
			player.Team = null;
        }
        // or are we joining an existing team?
		else {
			TeamData team = teamsByIDs[teamID];
			team.TeamMembers.Add(player);
			player.Team = team;
		}
	}

    #endregion

	/// <summary>
	/// Equality and hashing rest only on UniqueID, so two groups with the same ID count as equal.
	/// </summary>
	public override bool Equals (object obj) 
	{
		if (obj is GameGroupData) {
			return UniqueID.Equals(((GameGroupData)obj).UniqueID);
		}

		return false;
	}

    override public int GetHashCode() 
	{
		return UniqueID;
	}

	public override string ToString ()
	{
		return string.Format("GameGroup: {0} [{1}]", GameGroupName, UniqueID);
	}
}
