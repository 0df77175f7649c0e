// Stand-in for the Unity engine's Network (legacy networking): only the members the game calls.
namespace UnityEngine
{
	/// <summary>The legacy network session; there is no transport, so it is always disconnected.</summary>
	public static class Network
	{
		private static bool nat;
		private static int lastViewID;
		private static readonly NetworkPlayer[] noConnections = new NetworkPlayer[0];

		public static bool isClient
		{
			get { return false; }
		}

		public static bool isServer
		{
			get { return false; }
		}

		public static NetworkPlayer[] connections
		{
			get { return noConnections; }
		}

		/// <summary>Network clock in seconds.</summary>
		public static double time
		{
			get { return Time.realtimeSinceStartup; }
		}

		public static bool useNat
		{
			get { return nat; }
			set { nat = value; }
		}

		/// <summary>No transport exists, so the connection always fails.</summary>
		public static NetworkConnectionError Connect(string[] IPs, int remotePort)
		{
			return NetworkConnectionError.ConnectionFailed;
		}

		/// <summary>Closes all connections; there are none.</summary>
		public static void Disconnect()
		{
		}

		/// <summary>A view id not handed out before.</summary>
		public static NetworkViewID AllocateViewID()
		{
			lastViewID++;
			return new NetworkViewID(lastViewID);
		}

		/// <summary>Last ping to player in ms; -1 as no player is connected.</summary>
		public static int GetLastPing(NetworkPlayer player)
		{
			return -1;
		}

		/// <summary>Average ping to player in ms; -1 as no player is connected.</summary>
		public static int GetAveragePing(NetworkPlayer player)
		{
			return -1;
		}

		/// <summary>Drops buffered RPCs of a group; none are buffered without a connection.</summary>
		public static void RemoveRPCsInGroup(int group)
		{
		}

		/// <summary>Sets the prefix of later network messages; none are sent without a connection.</summary>
		public static void SetLevelPrefix(int prefix)
		{
		}
	}
}
