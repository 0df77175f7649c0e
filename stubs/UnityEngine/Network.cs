// Stand-in for the Unity engine's Network (legacy networking): only the members the game calls.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// The legacy network session. There is no transport: offline by default, and a client connection
	/// reaches only a host registered with MasterServer in this process. Nothing here starts a server.
	/// </summary>
	public static class Network
	{
		private static bool nat;
		private static bool client;
		private static int lastViewID;
		private static readonly NetworkPlayer[] noConnections = new NetworkPlayer[0];
		/// <summary>A client's only connection is the server, which is player 0.</summary>
		private static readonly NetworkPlayer[] serverConnection = new NetworkPlayer[] { new NetworkPlayer(0) };

		public static bool isClient
		{
			get { return client; }
		}

		public static bool isServer
		{
			get { return false; }
		}

		public static NetworkPlayer[] connections
		{
			get { return client ? serverConnection : noConnections; }
		}

		/// <summary>This peer: a client is player 1, after the server.</summary>
		internal static NetworkPlayer player
		{
			get { return new NetworkPlayer(client ? 1 : 0); }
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

		/// <summary>
		/// Connects to a host registered with MasterServer in this process (OnConnectedToServer);
		/// any other address fails (OnFailedToConnect). A connected client cannot connect again.
		/// </summary>
		public static NetworkConnectionError Connect(string[] IPs, int remotePort)
		{
			if (client)
			{
				Debug.LogError("Failed to connect: already connected to a server");
				return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			}
			if (MasterServer.FindHost(IPs, remotePort) != null)
			{
				client = true;
				SendToAll("OnConnectedToServer", null);
				return NetworkConnectionError.NoError;
			}
			SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
			return NetworkConnectionError.ConnectionFailed;
		}

		/// <summary>Closes the connection; the scripts hear OnDisconnectedFromServer.</summary>
		public static void Disconnect()
		{
			if (client)
			{
				client = false;
				SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
			}
		}

		/// <summary>A view id not handed out before.</summary>
		public static NetworkViewID AllocateViewID()
		{
			lastViewID++;
			return new NetworkViewID(lastViewID);
		}

		/// <summary>Last ping to player in ms: 0 to the host in this process, -1 while not connected.</summary>
		public static int GetLastPing(NetworkPlayer player)
		{
			return client ? 0 : -1;
		}

		/// <summary>Average ping to player in ms: 0 to the host in this process, -1 while not connected.</summary>
		public static int GetAveragePing(NetworkPlayer player)
		{
			return client ? 0 : -1;
		}

		/// <summary>Drops buffered RPCs of a group; nothing is buffered, as no other peer exists.</summary>
		public static void RemoveRPCsInGroup(int group)
		{
		}

		/// <summary>Sets the prefix of later network messages; no other peer receives them.</summary>
		public static void SetLevelPrefix(int prefix)
		{
		}

		/// <summary>Sends a network message to every enabled script, as the engine does.</summary>
		private static void SendToAll(string message, object arg)
		{
			List<Object> scripts = new List<Object>(Object.FindObjectsOfType(typeof(MonoBehaviour)));
			foreach (Object o in scripts)
			{
				MonoBehaviour script = (MonoBehaviour)o;
				if (script.enabled && !script.destroyed)
				{
					EngineHost.Invoke(script, message, arg);
				}
			}
		}
	}
}
