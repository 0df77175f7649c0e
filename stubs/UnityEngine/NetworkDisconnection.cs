// Stand-in for the Unity engine's NetworkDisconnection: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Why a connection ended, as OnDisconnectedFromServer hears it.</summary>
	public enum NetworkDisconnection
	{
		Disconnected = 19
	}
}
