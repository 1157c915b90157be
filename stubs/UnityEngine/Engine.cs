// Part of the engine stand-in (UnityEngine): Time, Application, Resources, Input/KeyCode, Screen, Debug, PlayerPrefs
// and RenderSettings, written from the callers; the host feeds input and steps time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return Host.s_InFixed ? fixedDeltaTime : Host.s_Delta; } }
		public static float fixedDeltaTime = 1f / 60f;
		public static float timeScale = 1f;
		public static float time { get { return (float)Host.s_Time; } }
		public static int frameCount { get { return Host.s_Frame; } }
	}

	public static class Application
	{
		internal static string s_LevelName = "";
		/// <summary>
		/// Defaults to a folder under the system temp path; Unity's is a fixed folder per platform
		/// and cannot be set.
		/// </summary>
		static string s_DataPath = Path.Combine(Path.GetTempPath(), "gamehost-data");

		public static string loadedLevelName { get { return s_LevelName; } }
		// a setting of the stand-in (tests point it at their own folder)
		public static string persistentDataPath { get { return s_DataPath; } set { s_DataPath = value; } }
		// swaps the scene at the end of the frame
		public static void LoadLevel(string name) { Host.s_LoadPending = name; }
	}

	public static class Resources
	{
		public static Object Load(string path) { Object o; return Host.s_Resources.TryGetValue(path, out o) ? o : null; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Quote = 39, Comma = 44, Minus = 45, Period = 46,
		Slash = 47, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Semicolon = 59,
		Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	public static class Input
	{
		internal static HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Now = new HashSet<KeyCode>(), s_Prev = new HashSet<KeyCode>();
		internal static Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		internal static string s_Typed = "";

		internal static void _Reset()
		{
			s_Held.Clear();
			s_Now.Clear();
			s_Prev.Clear();
			s_Axes.Clear();
			s_Typed = "";
		}
		internal static void _NewFrame()
		{
			s_Prev = s_Now;
			s_Now = new HashSet<KeyCode>(s_Held);
			GUI.s_Typed = s_Typed;
			s_Typed = "";
		}
		// the frame's key event for OnGUI: a key that went down (a non-modifier first), else one that went up, else a
		// repaint
		internal static Event _MakeEvent()
		{
			// Builds one event per frame, so OnGUI runs once per frame; Unity calls OnGUI again
			// for each event, Layout and Repaint among them.
			Event e = new Event();
			foreach (KeyCode k in s_Now)
				if (k < KeyCode.Mouse0 && !s_Prev.Contains(k) && (e.type != EventType.KeyDown || e.keyCode >= KeyCode.RightShift)) {
					e.type = EventType.KeyDown;
					e.keyCode = k;
				}
			if (e.type == EventType.Repaint)
				foreach (KeyCode k in s_Prev)
					if (k < KeyCode.Mouse0 && !s_Now.Contains(k)) {
						e.type = EventType.KeyUp;
						e.keyCode = k;
					}
			e.shift = GetKey(KeyCode.LeftShift) || GetKey(KeyCode.RightShift);
			e.control = GetKey(KeyCode.LeftControl) || GetKey(KeyCode.RightControl);
			e.alt = GetKey(KeyCode.LeftAlt) || GetKey(KeyCode.RightAlt);
			return e;
		}

		public static bool GetKey(KeyCode key) { return s_Now.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Now.Contains(key) && !s_Prev.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !s_Now.Contains(key) && s_Prev.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		static int _Pair(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2)
		{
			return (GetKey(plus) || GetKey(plus2) ? 1 : 0) - (GetKey(minus) || GetKey(minus2) ? 1 : 0);
		}
		public static float GetAxis(string axisName)
		{
			// Jumps straight to -1, 0 or 1; Unity smooths GetAxis on its default axes over time,
			// which only GetAxisRaw skips.
			if (axisName == "Horizontal")
				return _Pair(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
			if (axisName == "Vertical")
				return _Pair(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
			float v;
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		// the default virtual buttons
		static KeyCode[] _Button(string name)
		{
			switch (name) {
			case "Fire1": return new[] { KeyCode.Mouse0, KeyCode.LeftControl };
			case "Fire2": return new[] { KeyCode.Mouse1, KeyCode.LeftAlt };
			case "Fire3": return new[] { KeyCode.Mouse2, KeyCode.LeftShift };
			case "Jump": return new[] { KeyCode.Space };
			case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter };
			case "Cancel": return new[] { KeyCode.Escape };
			}
			Debug.LogError("Input Button " + name + " is not setup.");
			return new KeyCode[0];
		}
		public static bool GetButton(string buttonName) { return Array.Exists(_Button(buttonName), GetKey); }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 1024 by 768, where Unity reports the real window size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		/// <summary>
		/// Only stored; setting it in Unity hides and locks the cursor.
		/// </summary>
		public static bool lockCursor;
	}

	public static class Debug
	{
		/// <summary>
		/// Always true here, where Unity gives false in a non-development player.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Host.Print("[Log] " + message); }
		/// <summary>
		/// The context is dropped; Unity uses it to point at the object in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Host.Print("[Warning] " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Host.Print("[Error] " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
	}

	// kept in a file under Application.persistentDataPath, written on each change
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;
		static string s_File;

		static Dictionary<string, string> _Values()
		{
			string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
			if (s_Values == null || s_File != file) {
				s_File = file;
				s_Values = new Dictionary<string, string>();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file)) {
						int i = line.IndexOf('\t');
						if (i > 0)
							s_Values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
					}
			}
			return s_Values;
		}
		static void _Set(string key, string value)
		{
			_Values()[key] = value;
			// Writes the file on every set; Unity keeps changes in memory until Save or quit.
			Save();
		}
		static string _Get(string key) { string v; return _Values().TryGetValue(key, out v) ? v : null; }

		public static void SetInt(string key, int value) { _Set(key, "i" + value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { _Set(key, "s" + value); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = _Get(key);
			return v != null && v[0] == 'i' ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			string v = _Get(key);
			return v != null && v[0] == 's' ? v.Substring(1) : defaultValue;
		}
		public static bool HasKey(string key) { return _Values().ContainsKey(key); }
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in _Values())
				lines.Add(Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value));
			Directory.CreateDirectory(Path.GetDirectoryName(s_File));
			File.WriteAllLines(s_File, lines);
		}
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static bool fog;
	}
}
