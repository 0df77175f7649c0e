/// <summary>
/// Keeps track of the track tiles generated for a game group's level.
/// </summary>
public class GenericChunkGroupManager
{
	private int activeWorldOffset;

	/// <summary>
	/// Index of the last track tile generated.
	/// </summary>
	public int ActiveWorldOffset
	{
		get { return activeWorldOffset; }
		set { activeWorldOffset = value; }
	}
}
