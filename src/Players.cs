/*
 * PlayerData holds the runtime state of one player: identity and session IDs, team and game group
 * links, vehicle choice, control flags, spectators, projectiles, a power-up inventory, a level
 * vote and lazily created statistics. Spectating is a two-way link, with this player's spectators
 * list and each watcher's spectatorOf kept in step by AddSpectator and RemoveSpectator. The level
 * vote is kept in step from the other side: LevelDataInstance.AddPlayerVote and RemovePlayerVote
 * update both its vote list and VotedLevel. PlayerStats is a set of counters for a player's
 * sessions, times and outcomes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerData {
#region Fields

    public int uniqueID; 
	private int loggingID;
	private int loginSessionID;
	private int playSessionID;
    public string playerName;
	
	public GameGroupData GameGroup;
	public TeamData Team;
	
	/// <summary>
	/// Each vehicle type starts as the TRaceONCycleV10 cycle, and CurrentVehicleType changes it
	/// with a debug log entry.
	/// </summary>
	public VehicleType vehicleType = PlayerData.VehicleType.TRaceONCycleV10;
	private VehicleType maxQualifiedVehicleType = PlayerData.VehicleType.TRaceONCycleV10;
	
	public Color WallColor;
	
	public bool IsUserControlled;
	public bool IsNetworkControlled;
	public bool IsScriptControlled;
	public bool IsPlayerAI;
	
	private bool isAlive;
	private PlayerData spectatorOf;
	/// <summary>
	/// Players watching this one; each entry's spectatorOf points back here while it is listed.
	/// </summary>
	private List<PlayerData> spectators;
	private List<Projectile> projectiles;
	
	/// <summary>
	/// 1 - 10
	/// </summary>
	private int difficultyLevel;
	
	/// <summary>
	/// how proactive the AI plays => from 0 to 40
	/// </summary>
	private int proactiveLevel;
	
	private NetworkPlayer networkPlayer;
	
	private bool isReadyToPlay;
	private bool wantsForcePlay;
	private bool hasLoadedLevel;
	
	private int maxQualifiedLevel;
	
	private LevelDataInstance votedLevel;
	
	private NetworkManager.SecurityLevel securityLevel = NetworkManager.SecurityLevel.Normal;
	
	private PlayerStats stats;

	private Dictionary<PowerUp.PowerUpType, bool> powerUpArea;
	private Dictionary<PowerUp.PowerUpType, int> powerUps;
	
	private CycleParameters cycleParameters;
	
	public PlayerPuppet puppet;
	
	private static readonly JCsLogger log = new JCsLogger(typeof(PlayerData));
	
	/// <summary>
	/// The numeric values double as prefab indexes in GetPrefabFromVehicleType: values of zero or
	/// more index PlayerPrefabs, and negative values index PlayerPrefabsSpecial.
	/// </summary>
	public enum VehicleType {
		TRaceONCycleV10=0,
		AirTurnCycle=1,
		TRaceONCycleV08=2,
		Airborne=3,
		JumpmaStarr=4,
        Airmaster=5,
        TilTair=6,
        MissiLair=7,
        MissionAir=8,
        JCsCar=9,
        Airsolar=10,
        BotFC=11,
        TRaceONCycleScott=-1
	}

    #endregion

	/// <summary>
	/// Creates the spectator, projectile and power-up collections and a puppet bound to this
	/// player. Other state keeps its default: not alive, not ready, and with no team or group.
	/// </summary>
	public PlayerData(int uniqueID, string playerName, Color wallColor)
	{
		this.uniqueID = uniqueID;
		this.playerName = playerName;
		this.WallColor = wallColor;
		spectators = new List<PlayerData>();
		projectiles = new List<Projectile>();
		powerUps = new Dictionary<PowerUp.PowerUpType, int>();
		powerUpArea = new Dictionary<PowerUp.PowerUpType, bool>();
		puppet = new PlayerPuppet(this);
	}

    #region Properties

    public int UniqueID { 
        get {
            return this.uniqueID;
		}
        set { uniqueID = value; }
    }
	
	public int LoggingID {
		get { return loggingID; }
		set { loggingID=value; }
	}
	
	public int LoginSessionID {
		get { return loginSessionID; }
		set { loginSessionID=value; }
	}
	
	/// <summary>
	/// Called only from the server after successful login
	/// Should not be accessed from any other place
	/// </summary>
	/// <param name='loginSessionIDObj'>
	/// Login session identifier needs to be an object type.
	/// If it was an int type, error would occured: ArgumentException: Object type System.Int32 does not match target type System.Object
	/// </param>
	[RPC]
	public void ReceivePlayerLoggedInResult (System.Object loginSessionIDObj)
	{
		// The unboxing cast only succeeds if the argument is a boxed int; any other type throws
		// InvalidCastException.
		this.loginSessionID = (int) loginSessionIDObj;
	}

	public int PlaySessionID {
		get { return playSessionID; }
		set { playSessionID = value; }
	}
	
    public string PlayerName {
        get {
            // An AI player always reports the name "Test-Player", whatever playerName holds, and
            // ToString uses this same name.
            if ( this.IsPlayerAI ) { return "Test-Player"; }
            return this.playerName;
        }
        set { playerName = value; }
    }
	
	public bool IsInTeam { 
		get { return this.Team != null; }
	}
	
	public VehicleType CurrentVehicleType {
		get { return this.vehicleType; }
		set { 
			this.vehicleType = value;
			log.DebugFormat("Player {0} has changed cycle type to {1}", this, this.vehicleType.ToString() );
		}
	}
	public VehicleType MaxQualifiedVehicleType {
		get { return this.maxQualifiedVehicleType; }
		set { 
			this.maxQualifiedVehicleType = value;
		}
	}
	
	public bool IsAlive {
		get { return this.isAlive; }
		set {
			this.isAlive = value;
			// Setting the player dead empties the list of players spectating it.
			if (!this.isAlive) {
				this.spectators.Clear();
			}
		}
	}
	
	public PlayerData SpectatorOf {
		get { return spectatorOf; }
	}
	
	public int SpectatorCount {
		get { return spectators.Count; }
	}
	
	public void AddSpectator(PlayerData playerData)
	{
		// A player already in the list is ignored, so each spectator appears at most once.
		if (! spectators.Contains(playerData) ) {
			this.spectators.Add(playerData);
			playerData.spectatorOf = this;
		}
	}
	
	public void RemoveSpectator(PlayerData playerData)
	{
		if (spectators.Contains(playerData) ) {
			this.spectators.Remove(playerData);
			playerData.spectatorOf = null;
		}
	}
	
	public List<PlayerData> GetSpectators()
	{
		// Returns a copy, so callers can add to or remove from the result without touching the
		// internal list.
		return new List<PlayerData>(this.spectators);
	}
	
	/// <summary>
	/// Builds a short label of who is watching. With more than three spectators it gives a count,
	/// for example five spectators including the local player give "YOU and 4 others". With three
	/// or fewer it joins the names with ", ", using "YOU" for the local player, for example "Red,
	/// YOU".
	/// </summary>
	public string GetSpectatorList(){
		string list="";
		if(this.spectators.Count > 3){
			if(this.spectators.Contains(GameManager.Instance.PlayerSelfData))
				list = "YOU and " + (this.spectators.Count-1).ToString ()
						+ " others";
			else
				list = this.spectators.Count.ToString()+" spectators!";
		}else{
			foreach (PlayerData specData in this.GetSpectators()) {
				if(specData.Equals(GameManager.Instance.PlayerSelfData))
					list+="YOU"+", ";
				else
					list+=specData.PlayerName+", ";
			}
			// Strips the trailing ", " left by the loop. With no spectators the string stays empty
			// and is returned as is.
			if(list.Length>1)
				list=list.Substring(0,list.Length-2);
		}
		return list;
	}
	
	public void AddProjectile(Projectile projectile){
		this.projectiles.Add(projectile);
	}
	
	public void RemoveProjectile(Projectile projectile){
		this.projectiles.Remove(projectile);
	}
	
	public List<Projectile> Projectiles {
		get { return projectiles; }
	}
	
	/// <summary>
	/// From 1 - 10
	/// </summary>
	public int DifficultyLevel {
		get {
			return this.difficultyLevel;
		}
		set { 
			// Values outside 1 to 10 are pulled to the nearest bound, so 15 becomes 10 and 0
			// becomes 1. The backing field starts at 0 until this setter is first used.
			this.difficultyLevel = Mathf.Clamp( value, 1, 10 );
		}
	}
	
	/// <summary>
	/// how proactive the AI plays => from 0 to 40
	/// </summary>
	public int ProactiveLevel {
		get {
			return this.proactiveLevel;
		}
		set {
			// Clamped to 0 to 40, so -5 is stored as 0 and 55 as 40.
			this.proactiveLevel = Mathf.Clamp ( value, 0, 40 );
		}
	}
	
	/// <summary>
	/// Do not access call from client!
	/// </summary>
	public NetworkPlayer NetworkPlayer {
		get {
			// Off the standalone server an error is only logged, and the value is still returned
			// or stored.
			if ( ! NetworkManager.Instance.IsStandaloneServer ) {
				Debug.LogError ( "Trying to access PlayerData.NetworkPlayer.get from client!" );
			}
			return networkPlayer; 
		}
		set {
			if ( ! NetworkManager.Instance.IsStandaloneServer ) {
				Debug.LogError ( "Trying to access PlayerData.NetworkPlayer.get from client!" );
			}
			networkPlayer = value;
		}
	}
	
	public bool IsReadyToPlay { 
		get { 
			// AI players always count as ready, whatever the stored flag holds.
			return isReadyToPlay || IsPlayerAI;
		}
		set { isReadyToPlay = value; }
	}

	public bool WantsForcePlay {
		get { return wantsForcePlay; }
		set { wantsForcePlay = value;}
	}
	
	public bool HasLoadedLevel {
		get { return hasLoadedLevel; }
		set { hasLoadedLevel = value; }
	}
	
	public int MaxQualifiedLevel {
		get { return maxQualifiedLevel; }
		set { maxQualifiedLevel = value; }
	}
	
	/// <summary>
	/// A plain field, so setting it here does not add or remove the player in any level's vote
	/// list.
	/// </summary>
	public LevelDataInstance VotedLevel {
		get { return votedLevel; }
		set { votedLevel = value; }
	}
	
	public NetworkManager.SecurityLevel SecurityLevel {
		get { return securityLevel; }
		set { securityLevel = value; }
	}
	
	public PlayerStats Stats {
		get { 
			// Created on first access, so the getter never returns null unless null was set and
			// then read through another path.
			if ( this.stats == null ) {
				this.stats = new PlayerStats();
			}
			return this.stats; 
		}
		set { stats = value; }
	}
	
	#region PowerUps
	public void AddPowerUp ( PowerUp.PowerUpType type ) {
		if ( powerUps.ContainsKey( type ) ) {
			powerUps[ type ] = powerUps[ type ] + 1;
		} else {
			powerUps[ type ] = 1;
		}
		
		// Only user-controlled players notify the power-up GUI, and only when that GUI instance
		// exists.
		if (IsUserControlled && GUIPowerUps.Instance != null) {
			GUIPowerUps.Instance.PowerUpCollected (type);
		}
	}
	
	public void PowerUpAreaEntered ( PowerUp.PowerUpType type ) {
		// Standing in a power-up area makes that type usable once, separately from the collected
		// count.
		powerUpArea[type] = true;
	}
	public void PowerUpAreaLeft ( PowerUp.PowerUpType type ) {
		if ( powerUpArea.ContainsKey ( type ) ) { powerUpArea.Remove ( type ); }
	}
	
	public void SetPowerUpCount( PowerUp.PowerUpType type, int count ) {
		powerUps[ type ] = count;
	}
	
	/// <summary>
	/// Using a type while in its area consumes the area and leaves the collected count unchanged.
	/// Otherwise one collected unit is spent, and the key is removed when the count reaches zero.
	/// </summary>
	public void UsePowerUp ( PowerUp.PowerUpType type ) {
		if ( powerUpArea.ContainsKey( type ) )  {
			this.PowerUpAreaLeft( type );
			return;
		}
		if ( powerUps.ContainsKey ( type ) ) {
			powerUps[ type ] = powerUps[ type ] - 1;
			if ( powerUps[ type ] == 0 ) {
				powerUps.Remove( type );
			}
		}
	}
	
	public List<PowerUp.PowerUpType> AvailablePowerUps {
		get {
			// A type that is both collected and in an area appears twice in the result.
			List<PowerUp.PowerUpType> list = new List<PowerUp.PowerUpType>( powerUps.Keys );
			list.AddRange( powerUpArea.Keys );
			return list;
		}
	}
	
	public List<PowerUp.PowerUpType> ActivePowerUps { get { return AvailablePowerUps; } }
	public List<PowerUp.PowerUpType> PowerUpList { get { return AvailablePowerUps; } }
	
	public bool PowerUpIsInArea ( PowerUp.PowerUpType type ) {
		return powerUpArea.ContainsKey(type);
	}
	/// <summary>
	/// Being in the area takes precedence: a player holding 2 collected units while inside that
	/// area gets 1.
	/// </summary>
	public int PowerUpCount ( PowerUp.PowerUpType type) {
		if ( powerUpArea.ContainsKey( type ) ) return 1;
		if ( powerUps.ContainsKey( type ) ) return powerUps[ type ];
		return 0;
	}
	
	public int PowerUpActiveCount ( PowerUp.PowerUpType type ) {
		return PowerUpCount( type );
	}
	
	public void ClearPowerUps () {
		powerUps.Clear();
		powerUpArea.Clear();
	}
	#endregion
	
	public CycleParameters CycleParameters {
		get { return cycleParameters; }
		set { cycleParameters = value; }
	}
	
	/// <summary>
	/// Needs GameGroup to be set, since the current level is read through it.
	/// </summary>
	public LevelStatus LevelStatus { get { return LevelStatus.GetLevelByData( GameGroup.CurrentLevel ); } }
	
	public Vector3 GetWorldPositionRegardingZero() {
		// Needs CycleParameters to be assigned first.
		return cycleParameters.transform.position;
	}

#endregion
	
    #region Methods

    /// <summary>
    /// Equality with respect to the unique ID.
    /// </summary>
    public override bool Equals(System.Object obj)
	{
	    // Two PlayerData objects are equal when their unique IDs match, so list lookups such as
	    // the spectator checks compare by ID.
	    if (obj is PlayerData ) {
	        return this.UniqueID.Equals( ((PlayerData) obj).UniqueID );
	    }
	    return false;
	}
    
    public override int GetHashCode()
    {
        // Uses the ID directly, matching the ID-based Equals.
        return this.UniqueID;
    }
	
	public override string ToString ()
	{
		return string.Format ("Player: {0} [{1}, {2}]", this.PlayerName, this.UniqueID, this.CurrentVehicleType );
	}
	
	/// <summary>
	/// Gets the prefab of the Vehicle the player is currently using.
	/// </summary>
	public Transform VehiclePrefab {
		get {
			return GetPrefabFromVehicleType( this.vehicleType );
		}
	}
	
	/// <summary>
	/// Negative values map through -1 - value, so TRaceONCycleScott (-1) becomes index 0 of
	/// PlayerPrefabsSpecial, while JCsCar (9) becomes index 9 of PlayerPrefabs.
	/// </summary>
	public static Transform GetPrefabFromVehicleType( VehicleType type ) {
		Transform vehiclePrefab = null;
		int indexOfPrefab = (int)type;
		if ( indexOfPrefab >= 0 ) {
			vehiclePrefab = GUIMainConfig.Instance.PlayerPrefabs[ indexOfPrefab ];
		} else {
			vehiclePrefab = GUIMainConfig.Instance.PlayerPrefabsSpecial[ -1-indexOfPrefab ];
		}
		return vehiclePrefab;
	}
	
	#endregion

}


public class PlayerStats {
	private int sessionCount;
	private float levelTime;
	private float playTime;
	
	public bool PlayTimeAdded = false;
	
	private int wins;
	private int loses;
	private int wallVictims;
	private int kamikazeCrashs;
	
	private int suicide;
	private int shotSelf;
	
	private int noRespectCrashs;
	
	
	public PlayerStats () {}
	
	/// <summary>
	/// Restores a set of counters from stored values. The parameterless constructor starts
	/// everything at zero.
	/// </summary>
	public PlayerStats (
		int sessionCount,
		float levelTime,
		float playTime,
		int wins,
		int loses,
		int wallVictims,
		int kamikazeCrashs,
		int suicide,
		int shotSelf,
		int noRespectCrashs
	) {
		this.sessionCount = sessionCount;
		this.levelTime = levelTime;
		this.playTime = playTime;
		this.wins = wins;
		this.loses = loses;
		this.wallVictims = wallVictims;
		this.kamikazeCrashs = kamikazeCrashs;
		this.suicide = suicide;
		this.shotSelf = shotSelf;
		this.noRespectCrashs = noRespectCrashs;
	}

	public int SessionCount {
		get { return this.sessionCount; }
	}
	
	public void AddSession () {
		this.sessionCount++;
	}
	
	public float LevelTime {
		get { return this.levelTime; }
	}
	
	public void AddLevelTime ( float diff ) {
		this.levelTime += diff;
	}
	
	public float PlayTime {
		get { return this.playTime; }
	}
	
	public void AddPlayTime ( float diff ) {
		// Only the first call adds time until PlayTimeAdded is reset from outside. AddPlayTime(5)
		// followed by AddPlayTime(3) leaves 5 added.
		if ( ! PlayTimeAdded ) {
			this.playTime += diff;
		}
		PlayTimeAdded = true;
	}
	
	public int Wins {
		get { return this.wins; }
	}
	
	public void AddWin () {
		this.wins ++;
	}
	
	public int Loses {
		get { return this.loses; }
	}
	
	public void AddLose () {
		this.loses ++;
	}
	
	public int WallVictims {
		get { return this.wallVictims; }
	}
	
	public void AddWallVictim () {
		this.wallVictims ++;
	}
	
	public int KamikazeCrashs {
		get { return this.kamikazeCrashs; }
	}
	
	public void AddKamikazeCrash () {
		this.kamikazeCrashs ++;
	}
	
	public int SuicideCount {
		get { return this.suicide; }
	}
	
	public void AddSuicide () {
		this.suicide ++;
	}

	public int ShotSelf {
		get { return this.shotSelf; }
	}
	
	public void AddShotSelf () {
		this.shotSelf ++;
	}
	
	
	public int NoRespectCrashs {
		get { return this.noRespectCrashs; }
	}
	
	public void AddNoRespectCrash () {
		this.noRespectCrashs ++;
	}
	
}
