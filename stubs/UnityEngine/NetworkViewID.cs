// Stand-in for the Unity engine's NetworkViewID: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Network-wide id of a NetworkView; equal when the numbers are equal.</summary>
	public struct NetworkViewID
	{
		private int id;

		internal NetworkViewID(int id)
		{
			this.id = id;
		}

		public static bool operator ==(NetworkViewID a, NetworkViewID b)
		{
			return a.id == b.id;
		}

		public static bool operator !=(NetworkViewID a, NetworkViewID b)
		{
			return a.id != b.id;
		}

		public override bool Equals(object other)
		{
			return other is NetworkViewID && ((NetworkViewID)other).id == id;
		}

		public override int GetHashCode()
		{
			return id;
		}

		public override string ToString()
		{
			return "AllocatedID: " + id;
		}
	}
}
