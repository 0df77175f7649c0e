/// <summary>
/// Actions a cycle controller can be told to carry out.
/// </summary>
public static class AiControllerStates
{
	public enum ControllerState
	{
		turnCyclesRight
	}
}
