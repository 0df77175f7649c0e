// Stand-in for the Unity engine's Event: the GUI event of the current OnGUI pass, made by the frame loop.
namespace UnityEngine
{
	public class Event
	{
		public static Event current;

		public EventType type;
		public KeyCode keyCode;
		public char character;
		/// <summary>The mouse in GUI coordinates; inside a window function, relative to the window.</summary>
		public Vector2 mousePosition;
		/// <summary>How far the mouse moved since the last event, for MouseDrag.</summary>
		public Vector2 delta;

		public void Use()
		{
			type = EventType.Used;
		}
	}
}
