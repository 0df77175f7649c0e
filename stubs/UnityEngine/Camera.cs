// Stand-in for the Unity engine's Camera: only the members the game calls.
namespace UnityEngine
{
	/// <summary>A view into the scene.</summary>
	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public int cullingMask = -1;

		/// <summary>The first enabled camera named "MainCamera", else the first enabled camera, else null.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (!c.enabled || !c.gameObject.active)
					{
						continue;
					}
					if (c.gameObject.name == "MainCamera")
					{
						return c;
					}
					if (first == null)
					{
						first = c;
					}
				}
				return first;
			}
		}
	}
}
