// Stand-in for the Unity engine's NetworkMessageInfo: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Details of a received RPC; without a connection none arrive, so all are default.</summary>
	public struct NetworkMessageInfo
	{
		public double timestamp { get; private set; }

		public NetworkPlayer sender { get; private set; }
	}
}
