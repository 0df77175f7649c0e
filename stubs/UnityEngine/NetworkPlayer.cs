// Stand-in for the Unity engine's NetworkPlayer: only the members the game calls.
namespace UnityEngine
{
	/// <summary>A peer of the network session, shown by its index.</summary>
	public struct NetworkPlayer
	{
		private int index;

		public override string ToString()
		{
			return index.ToString();
		}
	}
}
