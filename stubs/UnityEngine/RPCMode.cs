// Stand-in for the Unity engine's RPCMode: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Receivers of an RPC.</summary>
	public enum RPCMode
	{
		Server = 0,
		Others = 1,
		All = 2,
		OthersBuffered = 5,
		AllBuffered = 6
	}
}
