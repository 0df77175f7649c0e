using System.Collections.Generic;

/// <summary>
/// The Level data instance holds information about levels.
/// </summary>
public class LevelDataInstance {

	/// <summary>
	/// Gets the metadata.
	/// </summary>
	public LevelData MetaData { get { return metaData; } }
#region Fields

	
	/// <summary>
	/// The meta data.
	/// </summary>
	private LevelData metaData ;
	
	
	/// <summary>
	/// Only used if isReady has to been set.
	/// </summary>
	private bool? isReady = null;

	
#endregion
	
#region Constructors
	
	/// <summary>
	/// Creates a new Level instance.
	/// </summary>
	/// <param name="metaData">The metadata.</param>
	public LevelDataInstance ( LevelData metaData ) {
		this.metaData = metaData;
	}
	
#endregion
	
#region Properties

	/// <summary>
	/// Gets whether this level is Ready.
	/// </summary>
	public bool IsReady { 
		get {
			// Null means no override, so readiness falls back to the level asset's own isReady
			// flag.
			if (this.isReady == null) {
				return this.metaData.isReady;
			}
			
			return (bool)this.isReady;
		}
	}
	
#endregion

	
	
	private List<PlayerData> playersVoted = new List<PlayerData>();
	
	public void AddPlayerVote( PlayerData player)
	{
		
		// A player holds at most one vote. Before being counted here, the player is taken off the
		// previously voted level, which sets VotedLevel to null. That is why the assignment below
		// has to come after this block.
		if (! playersVoted.Contains(player) ) {
			if (player.VotedLevel != null) {
				player.VotedLevel.RemovePlayerVote(player);
			}
			playersVoted.Add ( player );
		}
		// This is set even when the player was already counted here, so VotedLevel and the vote
		// list stay in agreement.
		player.VotedLevel = this;
	}
	
	public void RemovePlayerVote ( PlayerData player ) {
		// For a player who did not vote here, this does nothing and leaves that player's
		// VotedLevel unchanged.
		if (playersVoted.Contains ( player ) ) {
			player.VotedLevel = null;
			playersVoted.Remove(player);
		}
	}
	
	public int VoteCount {
		get { return playersVoted.Count; }
	}
}
