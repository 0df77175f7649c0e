// Stand-in for the Unity engine's IMGUI backend: controls are recorded as text lines and answer queued clicks and typing.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Runs the text-only GUI. Each control drawn in a recorded pass adds one line; a click or typed text
	/// queued between passes is answered by the matching control in the next recorded pass.
	/// </summary>
	public static class GUIHost
	{
		/// <summary>The lines of the last completed recorded pass.</summary>
		public static List<string> LastFrameLines = new List<string>();

		private static List<string> lines = new List<string>();
		private static bool recording;
		private static string pendingClick;
		private static string pendingType;
		private static string click;
		private static string typed;
		private static string focusedField;
		private static string nextControlName;
		private static int fieldIndex;

		/// <summary>Queues a click on the first enabled button, toggle or text field matching text in the next recorded pass.</summary>
		public static void Click(string text)
		{
			pendingClick = text;
		}

		/// <summary>
		/// Queues text that the focused text field returns as its new value in the next recorded pass, or in the
		/// pass after a queued click, so that the click can move the focus first.
		/// </summary>
		public static void Type(string text)
		{
			pendingType = text;
		}

		/// <summary>Starts an OnGUI pass; only a recorded pass adds lines and answers clicks and typing.</summary>
		internal static void BeginPass(bool record)
		{
			recording = record;
			lines = new List<string>();
			fieldIndex = 0;
			nextControlName = null;
			GUI.changed = false;
			GUI.tooltip = "";
			if (record)
			{
				click = pendingClick;
				pendingClick = null;
				if (click == null)
				{
					typed = pendingType;
					pendingType = null;
				}
			}
		}

		/// <summary>Ends the pass; a recorded pass publishes its lines and drops what nothing answered.</summary>
		internal static void EndPass()
		{
			if (recording)
			{
				LastFrameLines = lines;
				click = null;
				typed = null;
			}
			recording = false;
		}

		internal static void SetNextControlName(string name)
		{
			nextControlName = name;
		}

		/// <summary>Gives keyboard focus to the text field of that name; null leaves no field focused.</summary>
		internal static void FocusControl(string name)
		{
			focusedField = name;
		}

		/// <summary>Adds a control's line in a recorded pass; the pending control name belonged to this control.</summary>
		internal static void Record(string line)
		{
			nextControlName = null;
			if (recording)
			{
				lines.Add(GUI.enabled ? line : "(disabled) " + line);
			}
		}

		/// <summary>A label adds its line only when it has text.</summary>
		internal static void Label(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				Record("Label: " + text);
			}
		}

		internal static bool Button(string text, string tooltip)
		{
			Record("[Button] " + text);
			return Answers(text, tooltip);
		}

		/// <summary>Returns the flipped value when clicked.</summary>
		internal static bool Toggle(bool value, string text, string tooltip)
		{
			Record((value ? "[Toggle on] " : "[Toggle off] ") + text);
			return Answers(text, tooltip) ? !value : value;
		}

		/// <summary>
		/// A click matching the field's name or value focuses it; the focused field (or the first one drawn
		/// when none has focus) takes the typed text once. A negative maxLength means no limit.
		/// </summary>
		internal static string TextField(string value, int maxLength)
		{
			string name = nextControlName != null ? nextControlName : fieldIndex.ToString();
			fieldIndex++;
			if (recording && GUI.enabled)
			{
				if (click != null && (name.Contains(click) || value.Contains(click)))
				{
					click = null;
					focusedField = name;
				}
				if (typed != null && (focusedField == null || focusedField == name))
				{
					focusedField = name;
					value = maxLength >= 0 && typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
					typed = null;
					GUI.changed = true;
				}
			}
			Record("[TextField " + name + "] " + value);
			return value;
		}

		/// <summary>True when the queued click names this enabled control; the click is then used up.</summary>
		private static bool Answers(string text, string tooltip)
		{
			if (!recording || click == null || !GUI.enabled || !text.Contains(click))
			{
				return false;
			}
			click = null;
			GUI.changed = true;
			GUI.tooltip = tooltip;
			return true;
		}

		private static readonly List<Event> pendingMouse = new List<Event>();
		private static int windowID;
		private static Rect windowRect;
		private static int draggedWindow;
		private static bool isDraggingWindow;

		/// <summary>
		/// Queues a mouse press at (x, y) in screen coordinates that moves by (dx, dy) and is released,
		/// as the events of one GUI pass each in the next frame.
		/// </summary>
		public static void Drag(float x, float y, float dx, float dy)
		{
			pendingMouse.Add(MouseEvent(EventType.MouseDown, x, y, 0f, 0f));
			pendingMouse.Add(MouseEvent(EventType.MouseDrag, x + dx, y + dy, dx, dy));
			pendingMouse.Add(MouseEvent(EventType.MouseUp, x + dx, y + dy, 0f, 0f));
		}

		private static Event MouseEvent(EventType type, float x, float y, float dx, float dy)
		{
			Event e = new Event();
			e.type = type;
			e.mousePosition = new Vector2(x, y);
			e.delta = new Vector2(dx, dy);
			return e;
		}

		/// <summary>The queued mouse events, taken by the frame loop.</summary>
		internal static List<Event> TakeMouseEvents()
		{
			List<Event> events = new List<Event>(pendingMouse);
			pendingMouse.Clear();
			return events;
		}

		/// <summary>
		/// Runs the window function with the mouse in window coordinates. A press outside the window
		/// reaches it as Ignore; a drag the window took moves the returned rectangle.
		/// </summary>
		internal static Rect Window(int id, Rect rect, GUI.WindowFunction func)
		{
			Event e = Event.current;
			Vector2 mouse = e.mousePosition;
			EventType type = e.type;
			e.mousePosition = new Vector2(mouse.x - rect.x, mouse.y - rect.y);
			bool outside = type == EventType.MouseDown && !new Rect(0f, 0f, rect.width, rect.height).Contains(e.mousePosition);
			if (outside)
			{
				e.type = EventType.Ignore;
			}
			int outerID = windowID;
			Rect outerRect = windowRect;
			windowID = id;
			windowRect = rect;
			func(id);
			rect = windowRect;
			windowID = outerID;
			windowRect = outerRect;
			e.mousePosition = mouse;
			if (outside)
			{
				e.type = type;
			}
			if (type == EventType.MouseUp && isDraggingWindow && draggedWindow == id)
			{
				isDraggingWindow = false;
			}
			return rect;
		}

		internal static void DragWindow(Rect position)
		{
			Event e = Event.current;
			if (e.type == EventType.MouseDown && position.Contains(e.mousePosition))
			{
				draggedWindow = windowID;
				isDraggingWindow = true;
				e.Use();
			}
			else if (e.type == EventType.MouseDrag && isDraggingWindow && draggedWindow == windowID)
			{
				windowRect.x += e.delta.x;
				windowRect.y += e.delta.y;
				e.Use();
			}
		}
	}
}
