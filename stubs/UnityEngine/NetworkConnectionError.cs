// Stand-in for the Unity engine's NetworkConnectionError: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Result of starting a connection.</summary>
	public enum NetworkConnectionError
	{
		AlreadyConnectedToAnotherServer = -1,
		NoError = 0,
		ConnectionFailed = 15
	}
}
