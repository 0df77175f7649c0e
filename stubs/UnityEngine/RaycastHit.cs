// Stand-in for the Unity engine's RaycastHit: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Where a ray or line hit a collider.</summary>
	public struct RaycastHit
	{
		private Collider hitCollider;
		private float hitDistance;
		private Vector3 hitPoint;

		internal RaycastHit(Collider collider, float distance, Vector3 point)
		{
			hitCollider = collider;
			hitDistance = distance;
			hitPoint = point;
		}

		public Collider collider
		{
			get { return hitCollider; }
		}

		public float distance
		{
			get { return hitDistance; }
		}

		public Vector3 point
		{
			get { return hitPoint; }
		}

		public Transform transform
		{
			get { return hitCollider == null ? null : hitCollider.transform; }
		}
	}
}
