/// <summary>
/// Manages every CrashPosition of every player's CycleParameters in one game group.
/// </summary>
public class CollisionManager
{
	private GameGroupData gameGroup;

	public CollisionManager(GameGroupData gameGroup)
	{
		this.gameGroup = gameGroup;
	}
}
