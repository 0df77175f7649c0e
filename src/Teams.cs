/*
 * TeamData is a team whose identity is its unique ID. It holds a name, a member list, status
 * flags, a linked TRaceONTeam and a TeamStats that is created on first access. TeamStats keeps a
 * team's session count, level and play times, wins, ties and losses.
 */
using System.Collections.Generic;

public class TeamData {
#region Fields
	
	private int uniqueID;
	public string TeamName = "Nameless Team";
	/// <summary>
	/// The initial capacity of 5 only pre-sizes the list and does not cap the number of members.
	/// </summary>
	public List<PlayerData> TeamMembers = new List<PlayerData>(5);
	public bool IsPlayersTeam = false;
	public bool IsSpawning = true;
	public bool HasAlivePlayers = true;
	
	private TeamStats stats;
	
	private TRaceONTeam traceONTeam;
	
#endregion
	
#region Constructors
	
	/// <summary>
	/// Initializes a new instance of the <see cref="TeamData"/> class.
	/// </summary>
	/// <param name='teamName'>
	/// Team name.
	/// </param>
	public TeamData(string teamName) {
		// Draws a fresh ID from UniqueIDManager, while the other constructor takes an ID the
		// caller already has.
		this.uniqueID = UniqueIDManager.Instance.NewUniqueID();
		this.TeamName = teamName;
	}
	
	public TeamData(int uniqueID, string teamName) {
		this.uniqueID = uniqueID;
		this.TeamName = teamName;
	}
	
#endregion
	
#region Properties

	/// <summary>
	/// Gets the unique ID.
	/// </summary>
	public int UniqueID { 
		get {
			return this.uniqueID;
		}
	}
	
	public TeamStats Stats {
		get { 
			// Created on first access, so reading Stats on a new team gives zero counters instead
			// of null.
			if ( this.stats == null ) {
				this.stats = new TeamStats();
			}
			return this.stats; 
		}
		set { stats = value; }
	}
	
	public TRaceONTeam TRaceONTeam {
		get { return traceONTeam; }
		set { traceONTeam = value; }
	}
	
#endregion

	
#region Methods

	/// <summary>
	/// Equality with respect to the unique ID.
	/// </summary>
    public override bool Equals(System.Object obj)
	{
	    // Teams compare by unique ID alone, so two instances with the same ID and different names
	    // are equal.
	    if (obj is TeamData ) {
	        return this.UniqueID.Equals( ((TeamData) obj).UniqueID );
	    }
	    return false;
	}
	
	/// <summary>
	/// The Hash Code of the teams unique ID.
	/// </summary>
    public override int GetHashCode()
    {
        return this.UniqueID;
    }
	
	public override string ToString ()
	{
		return string.Format ("Team: {0} [{1}]", this.TeamName, this.UniqueID);
	}	
	#endregion
}

public class TeamStats {
	private int sessionCount;
	private float levelTime;
	private float playTime;
	
	public bool PlayTimeAdded = false;
	
	private int wins;
	private int tieCount;
	private int loses;
	
	
	public TeamStats () {}
	
	public TeamStats (
		int sessionCount,
		float levelTime,
		float playTime,
		int wins,
		int loses,
		int tieCount
	) {
		this.sessionCount = sessionCount;
		this.levelTime = levelTime;
		this.playTime = playTime;
		this.wins = wins;
		this.loses = loses;
		this.tieCount = tieCount;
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
		// As in PlayerStats, only the first call adds time while PlayTimeAdded stays true, so
		// AddPlayTime(4) then AddPlayTime(2) adds 4.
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
	
	public int TieCount {
		get { return this.tieCount; }
	}
	
	public void AddTie () {
		this.tieCount ++;
	}
	
	public int Loses {
		get { return this.loses; }
	}
	
	public void AddLose () {
		this.loses ++;
	}
	
}
