/// <summary>
/// Keeps track of the track tiles generated for a game group's level: tiles are generated one a
/// frame until tilesAhead of them lie ahead of the player's tile.
/// </summary>
public class GenericChunkGroupManager
{
	/// <summary>
	/// How many tiles are kept generated ahead of the player.
	/// </summary>
	public int tilesAhead = 12;

	private int activeWorldOffset;

	/// <summary>
	/// Index of the last track tile generated.
	/// </summary>
	public int ActiveWorldOffset
	{
		get { return activeWorldOffset; }
		set { activeWorldOffset = value; }
	}

	/// <summary>
	/// Generates the next tile towards tilesAhead past the player's tile. Tiles behind the player,
	/// or beyond reach of a player who started over, are dropped and generation restarts at the
	/// player's tile.
	/// </summary>
	public void FollowTile(int playerTile)
	{
		if (activeWorldOffset < playerTile || activeWorldOffset > playerTile + tilesAhead)
		{
			activeWorldOffset = playerTile;
		}
		else if (activeWorldOffset < playerTile + tilesAhead)
		{
			activeWorldOffset++;
		}
	}
}
