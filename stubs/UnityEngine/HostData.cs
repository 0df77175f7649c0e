// Stand-in for the Unity engine's HostData: only the members the game calls.
namespace UnityEngine
{
	/// <summary>A game server listed by the master server.</summary>
	public class HostData
	{
		public string gameType;
		public string comment;
		public string gameName;
		public int connectedPlayers;
		public int playerLimit;
		public bool useNat;
		public string[] ip;
		public int port;
	}
}
