// Stand-in for the Unity engine's Event: the GUI event of the current OnGUI pass, made by the frame loop.
namespace UnityEngine
{
	public class Event
	{
		public static Event current;

		public EventType type;
		public KeyCode keyCode;
		public char character;

		public void Use()
		{
			type = EventType.Used;
		}
	}
}
