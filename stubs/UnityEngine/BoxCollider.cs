// Stand-in for the Unity engine's BoxCollider: only the members the game calls.
namespace UnityEngine
{
	/// <summary>A box of the given size around center, in local space.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center = new Vector3(0f, 0f, 0f);
		public Vector3 size = new Vector3(1f, 1f, 1f);

		internal override Vector3 LocalCenter
		{
			get { return center; }
		}

		internal override Vector3 LocalSize
		{
			get { return size; }
		}
	}
}
