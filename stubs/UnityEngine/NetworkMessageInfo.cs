// Stand-in for the Unity engine's NetworkMessageInfo: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Details of a received RPC: when it was sent and by whom.</summary>
	public struct NetworkMessageInfo
	{
		internal NetworkMessageInfo(double timestamp, NetworkPlayer sender) : this()
		{
			this.timestamp = timestamp;
			this.sender = sender;
		}

		public double timestamp { get; private set; }

		public NetworkPlayer sender { get; private set; }
	}
}
