// Stand-in for the Unity engine's NetworkPlayer: only the members the game calls.
namespace UnityEngine
{
	/// <summary>A peer of the network session, shown by its index; the server is 0.</summary>
	public struct NetworkPlayer
	{
		private int index;

		internal NetworkPlayer(int index)
		{
			this.index = index;
		}

		public override string ToString()
		{
			return index.ToString();
		}
	}
}
