// Stand-in for the Unity engine's Input: keys fed by the host between frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		private static readonly List<KeyCode> down = new List<KeyCode>();
		private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		private static readonly List<KeyCode> queuedPresses = new List<KeyCode>();
		private static readonly List<KeyCode> queuedHolds = new List<KeyCode>();
		private static readonly List<KeyCode> queuedReleases = new List<KeyCode>();

		public static bool GetKey(string name)
		{
			return GetKey(KeyFromName(name));
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key) || down.Contains(key);
		}

		public static bool GetKeyDown(string name)
		{
			return GetKeyDown(KeyFromName(name));
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		/// <summary>Host: the key is down for the next frame only.</summary>
		public static void Press(KeyCode key)
		{
			queuedPresses.Add(key);
		}

		/// <summary>Host: the key goes down in the next frame and stays held until released.</summary>
		public static void Hold(KeyCode key)
		{
			queuedHolds.Add(key);
		}

		public static void Release(KeyCode key)
		{
			queuedReleases.Add(key);
		}

		/// <summary>Keys that went down in this frame, in order.</summary>
		internal static List<KeyCode> PressedThisFrame
		{
			get { return down; }
		}

		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			down.AddRange(queuedPresses);
			foreach (KeyCode key in queuedHolds)
			{
				down.Add(key);
				held.Add(key);
			}
			foreach (KeyCode key in queuedReleases)
			{
				if (held.Remove(key))
					up.Add(key);
			}
			queuedPresses.Clear();
			queuedHolds.Clear();
			queuedReleases.Clear();
		}

		/// <summary>A KeyCode name, or a key name as the engine's string overloads take it ("left ctrl", "return", "c", "0").</summary>
		public static KeyCode KeyFromName(string name)
		{
			string key = name.Trim().ToLowerInvariant();
			if (key.Length == 1 && key[0] >= 'a' && key[0] <= 'z')
				return (KeyCode)key[0];
			if (key.Length == 1 && key[0] >= '0' && key[0] <= '9')
				return KeyCode.Alpha0 + (key[0] - '0');
			switch (key)
			{
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left cmd": return KeyCode.LeftCommand;
				case "right cmd": return KeyCode.RightCommand;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left alt": return KeyCode.LeftAlt;
				case "right alt": return KeyCode.RightAlt;
				case "enter": return KeyCode.Return;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
			}
			return (KeyCode)Enum.Parse(typeof(KeyCode), key.Replace(" ", ""), true);
		}

		/// <summary>The character a key types, for Event.character.</summary>
		internal static char CharacterOf(KeyCode key)
		{
			if (key >= KeyCode.A && key <= KeyCode.Z || key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9 || key == KeyCode.Space)
				return (char)key;
			return key == KeyCode.Return ? '\n' : '\0';
		}
	}
}
