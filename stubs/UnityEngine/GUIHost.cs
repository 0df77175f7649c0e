// Stand-in for the Unity engine's IMGUI backend: controls are recorded as text lines and answer queued clicks and typing.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Runs the text-only GUI. Each control drawn in a recorded pass adds one line; a click or typed text
	/// queued between passes is answered by the matching control in the next recorded pass. What is drawn
	/// while GUI.matrix scales to nothing is neither listed nor answers.
	/// </summary>
	public static class GUIHost
	{
		/// <summary>The lines of the last completed recorded pass.</summary>
		public static List<string> LastFrameLines = new List<string>();

		private static List<string> lines = new List<string>();
		private static bool recording;
		private static string pendingClick;
		private static int pendingSkip;
		private static int clickSkip;
		private static string pendingType;
		private static string click;
		private static string typed;
		private static string focusedField;
		private static string nextControlName;
		private static int fieldIndex;

		/// <summary>
		/// Queues a click on the first enabled button, toggle or field matching text in the next recorded pass;
		/// "text #N" clicks the N-th of them.
		/// </summary>
		public static void Click(string text)
		{
			int n;
			int hash = text.LastIndexOf(" #");
			pendingSkip = 0;
			if (hash > 0 && int.TryParse(text.Substring(hash + 2), out n) && n > 0)
			{
				pendingSkip = n - 1;
				text = text.Substring(0, hash);
			}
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

		/// <summary>
		/// Starts an OnGUI pass with the drawing matrix and colour reset; only a recorded pass adds lines and
		/// answers clicks and typing.
		/// </summary>
		internal static void BeginPass(bool record)
		{
			recording = record;
			lines = new List<string>();
			fieldIndex = 0;
			nextControlName = null;
			GUI.changed = false;
			GUI.tooltip = "";
			GUI.matrix = Matrix4x4.identity;
			GUI.color = Color.white;
			if (record)
			{
				click = pendingClick;
				clickSkip = pendingSkip;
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

		/// <summary>False while GUI.matrix squeezes what is drawn to nothing.</summary>
		private static bool Shown
		{
			get
			{
				Matrix4x4 m = GUI.matrix;
				return Mathf.Abs(m.m00 * m.m11 - m.m01 * m.m10) > 1e-6f;
			}
		}

		/// <summary>" {style}" for a named style, and " (colour r g b)" under a background tint.</summary>
		private static string Look(GUIStyle style)
		{
			string look = style != null && style.name.Length > 0 ? " {" + style.name + "}" : "";
			Color tint = GUI.backgroundColor;
			if (tint.r != 1f || tint.g != 1f || tint.b != 1f)
			{
				look += string.Format(CultureInfo.InvariantCulture, " (colour {0:0.##} {1:0.##} {2:0.##})", tint.r, tint.g, tint.b);
			}
			return look;
		}

		/// <summary>Adds a control's line in a recorded pass; the pending control name belonged to this control.</summary>
		internal static void Record(string line)
		{
			nextControlName = null;
			if (recording && Shown)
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
			return Button(text, tooltip, null);
		}

		/// <summary>A click may also name the button's style or colour.</summary>
		internal static bool Button(string text, string tooltip, GUIStyle style)
		{
			text += Look(style);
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
			return TextField(value, maxLength, null);
		}

		internal static string TextField(string value, int maxLength, GUIStyle style)
		{
			return Field("TextField", value, maxLength, Look(style));
		}

		/// <summary>A slider is a field holding its value: a typed number sets it, kept within its ends.</summary>
		internal static float Slider(float value, float end1, float end2)
		{
			string text = Field("Slider", value.ToString(CultureInfo.InvariantCulture), -1, "");
			float typedValue;
			if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out typedValue))
			{
				value = Mathf.Clamp(typedValue, Mathf.Min(end1, end2), Mathf.Max(end1, end2));
			}
			return value;
		}

		private static string Field(string kind, string value, int maxLength, string look)
		{
			string name = nextControlName != null ? nextControlName : fieldIndex.ToString();
			fieldIndex++;
			if (recording && GUI.enabled && Shown)
			{
				if (click != null && ((kind + " " + name).Contains(click) || value.Contains(click)) && Hit())
				{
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
			Record("[" + kind + " " + name + "] " + value + look);
			return value;
		}

		/// <summary>Counts a control the click matches; the click lands on the one it numbers and is used up.</summary>
		private static bool Hit()
		{
			if (clickSkip > 0)
			{
				clickSkip--;
				return false;
			}
			click = null;
			return true;
		}

		/// <summary>True when the queued click names this enabled control; the click is then used up.</summary>
		private static bool Answers(string text, string tooltip)
		{
			if (!recording || click == null || !GUI.enabled || !Shown || !text.Contains(click) || !Hit())
			{
				return false;
			}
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
