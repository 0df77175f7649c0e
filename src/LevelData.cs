using UnityEngine;

/// <summary>
/// The level data holds information about levels.
/// </summary>
public class LevelData : ScriptableObject {
	
	#region Fields // Some style has to be used...
	
	/// <summary>
	/// The LevelID identifies and sorts levels.
	/// </summary>
	public int levelID;
	
	/// <summary>
	/// A Level can be deactivated during developement, but set Ready he can go live.
	/// </summary>
	public bool isReady;
	
	/// <summary>
	/// This level's qualification type.
	/// </summary>
	public QualificationType qualificationType = QualificationType.PlayerWasInWinningTeam;
	
	/// <summary>
	/// The filename.
	/// </summary>
	public string fileName = "Level_01";
	
	/// <summary>
	/// The level's short name.
	/// </summary>
	public string shortName = "Level 01";
	
	
	/// <summary>
	/// The level's full name.
	/// </summary>
	public string fullName = "Level 01: The Square";
	
	
	/// <summary>
	/// The subtitle.
	/// </summary>
	public string subtitle = "";
	
	
	/// <summary>
	/// Some description of the level.
	/// </summary>
	public string description = "The first level - just a simple square.";
	
	
	
	/// <summary>
	/// The Not qualified message.
	/// </summary>
	public string notQualifiedMsg = "Be in winning team to qualify";
	
	
	/// <summary>
	/// The Not available message.
	/// </summary>
	public string notAvailableMsg = "All team members must be qualified!";
	
	#endregion
	
	#region Constructors
	
	/// <summary>
	/// Creates an empty instance.
	/// </summary>
	public LevelData()
	{
	}
	
	
	/// <summary>
	/// Creates a new instance;
	/// </summary>
	public LevelData( int levelID, string fileName, string shortName, string fullName, string description,
		bool isReady )
	{
		// Only these six fields are set here. qualificationType, subtitle and both messages keep
		// their field initializers unless a longer overload sets them.
		this.levelID = levelID;
		this.fileName = fileName;
		this.shortName = shortName;
		this.fullName = fullName;
		this.description = description;
		this.isReady = isReady;
	}
	
	
	/// <summary>
	/// Creates a new instance;
	/// </summary>
	public LevelData( int levelID, string fileName, string shortName, string fullName, string description,
		bool isReady, string notAvailableMsg ): this( levelID, fileName, shortName, fullName, description, isReady )
	{
		// Chains to the six-argument constructor first, so this assignment runs after the shared
		// fields are set. notQualifiedMsg still keeps its default here.
		this.notAvailableMsg = notAvailableMsg;
	}
	
	
	/// <summary>
	/// Creates a new instance;
	/// </summary>
	public LevelData( int levelID, string fileName, string shortName, string fullName, string description,
		bool isReady, string notAvailableMsg, string notQualifiedMsg ) 
		: this( levelID, fileName, shortName, fullName, description, isReady, notAvailableMsg )
	{
		this.notQualifiedMsg = notQualifiedMsg;
	}
	
	#endregion
	
	#region Methods
	
	
	/// <returns>
	/// <c>true</c>, if the filename is equal.
	/// </returns>
	/// <param name="o">The other Level Data.</param>
	public override bool Equals (object o)
	{
		// Equality depends only on fileName, so two assets with the same fileName count as the
		// same level in lists, sets and dictionary keys. fileName must not be null here.
		if (o != null && o is LevelData) {
			LevelData ld = (LevelData)o;
			return this.fileName.Equals( ld.fileName );
		}
		
		return false;
	}
	
	/// <summary>
	/// Gets the filename's Hashcode.
	/// </summary>
	public override int GetHashCode ()
	{
		// Must stay in step with Equals. Both use fileName alone, so equal levels hash alike.
		return this.fileName.GetHashCode();
	}
	
	/// <returns>
	/// The filename.
	/// </returns>
	public override string ToString ()
	{
		return fileName;
	}
	
	#endregion
	
	/// <summary>
	/// The values are explicit because Unity stores enum fields as their integer. Renumbering a
	/// member would change the meaning of levels already saved.
	/// </summary>
	public enum QualificationType {
		PlayerWasInWinningTeam=0,
		EachTeamWon=1,
		AllTeamsSurvived=2,
		AllPlayersSurvived=3,
		AllTeamsReachedGoal=4,
		AllPlayersReachedGoal=5
	}
}
