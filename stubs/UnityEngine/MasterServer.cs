// Stand-in for the Unity engine's MasterServer: only the members the game and the start call.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// The server list. There is no master server to reach: the hosts are those registered with
	/// RegisterHost in this process, and a request is answered with those of its game type in the
	/// next frame, as an answer comes in after the request has gone out.
	/// </summary>
	public static class MasterServer
	{
		/// <summary>Hosts registered in this process run on this machine, one port each.</summary>
		private const string thisMachine = "127.0.0.1";
		private const int firstPort = 25000;
		/// <summary>The engine's default number of connections a server takes.</summary>
		private const int playerLimit = 32;

		private static readonly List<HostData> registered = new List<HostData>();
		private static HostData[] received = new HostData[0];
		private static int requestFrame;

		/// <summary>Lists a game server under the game type; it uses NAT if Network.useNat is set now.</summary>
		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			HostData host = new HostData();
			host.gameType = gameTypeName;
			host.gameName = gameName;
			host.comment = comment;
			host.useNat = Network.useNat;
			host.connectedPlayers = 1;
			host.playerLimit = playerLimit;
			host.ip = new string[] { thisMachine };
			host.port = firstPort + registered.Count;
			registered.Add(host);
		}

		/// <summary>Takes the hosts of this process off the list.</summary>
		public static void UnregisterHost()
		{
			registered.Clear();
		}

		/// <summary>Asks for the hosts of the game type; PollHostList then returns them.</summary>
		public static void RequestHostList(string gameTypeName)
		{
			List<HostData> hosts = new List<HostData>();
			foreach (HostData host in registered)
			{
				if (host.gameType == gameTypeName)
				{
					hosts.Add(host);
				}
			}
			received = hosts.ToArray();
			requestFrame = Time.frameCount;
		}

		/// <summary>The hosts received for the last request; none in the frame it was made.</summary>
		public static HostData[] PollHostList()
		{
			return Time.frameCount > requestFrame ? (HostData[])received.Clone() : new HostData[0];
		}

		public static void ClearHostList()
		{
			received = new HostData[0];
		}

		/// <summary>The registered host at one of the addresses and the port, or null.</summary>
		internal static HostData FindHost(string[] IPs, int port)
		{
			foreach (HostData host in registered)
			{
				if (host.port == port && IPs != null && System.Array.IndexOf(IPs, host.ip[0]) >= 0)
				{
					return host;
				}
			}
			return null;
		}
	}
}
