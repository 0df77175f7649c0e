// Stand-in for the Unity engine's MasterServer: only the members the game calls.
namespace UnityEngine
{
	/// <summary>The server list; without a transport no hosts are ever received.</summary>
	public static class MasterServer
	{
		public static HostData[] PollHostList()
		{
			return new HostData[0];
		}
	}
}
