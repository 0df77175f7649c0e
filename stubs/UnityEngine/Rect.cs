// Stand-in for the Unity engine's Rect: only the members the game calls.
namespace UnityEngine
{
	/// <summary>A rectangle given by its top-left corner and size, in GUI coordinates.</summary>
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		/// <summary>True if the point lies inside, the right and bottom edges excluded.</summary>
		public bool Contains(Vector2 point)
		{
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}
}
