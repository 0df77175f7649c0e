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
	}
}
