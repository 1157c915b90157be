// Part of the engine stand-in (UnityEngine): immediate-mode GUI that records what is drawn (Host.Screen), GUI events
// and Gizmos (no-ops), written from the callers.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Three types only; Unity's enum also has Layout, mouse and other event types.
	/// </summary>
	public enum EventType { KeyDown, KeyUp, Repaint }

	public class Event
	{
		internal static Event s_Current;
		public static Event current { get { return s_Current; } set { s_Current = value; } }
		public EventType type = EventType.Repaint;
		public KeyCode keyCode;
		public bool shift, control, alt;
	}

	public class GUISkin : ScriptableObject { }

	public static class GUI
	{
		internal static List<string> s_Lines = new List<string>();
		internal static List<string> s_Clicks = new List<string>();
		internal static string s_Typed = "", s_NextName = "", s_FocusName = "";
		internal static int s_Control, s_Focus;
		static GUISkin s_Skin;

		public static Color color = Color.white;
		public static GUISkin skin { get { return s_Skin ?? (s_Skin = ScriptableObject.CreateInstance<GUISkin>()); } set { s_Skin = value; } }

		internal static void _Reset()
		{
			s_Lines.Clear();
			s_Clicks.Clear();
			s_Typed = s_NextName = s_FocusName = "";
			s_Control = s_Focus = 0;
			s_Skin = null;
			color = Color.white;
		}
		internal static void _Begin()
		{
			s_Lines.Clear();
			s_Control = 0;
			color = Color.white;
		}

		static string _F(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
		static string _Rect(Rect r) { return _F(r.x) + "," + _F(r.y) + "," + _F(r.width) + "," + _F(r.height); }
		static string _Color(Color c) { return _F(c.r) + "," + _F(c.g) + "," + _F(c.b) + "," + _F(c.a); }
		static int _Next()
		{
			if (++s_Control == s_Focus)
				s_FocusName = s_NextName;
			s_NextName = "";
			return s_Control;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			s_Lines.Add("texture " + (image != null ? image.name : "null") + " " + _Color(color) + " " + _Rect(position));
		}
		public static void Label(Rect position, string text) { s_Lines.Add("label " + text); }
		public static bool Button(Rect position, string text)
		{
			_Next();
			s_Lines.Add("button " + text);
			// True when the host queued a click for this caption, and each queued click counts
			// once; in Unity it is true on the frame the user clicks the button.
			return s_Clicks.Remove(text);
		}
		// a text control: the focused one (or, with none focused, the first one) takes the frame's typed text
		public static string TextArea(Rect position, string text)
		{
			string name = s_NextName;
			int id = _Next();
			if (s_Focus == 0 && s_Typed != "") {
				s_Focus = id;
				s_FocusName = name;
			}
			if (s_Focus == id) {
				foreach (char ch in s_Typed)
					text = ch == '\b' ? (text.Length > 0 ? text.Substring(0, text.Length - 1) : text) : text + ch;
				s_Typed = "";
			}
			s_Lines.Add("textarea " + text);
			return text;
		}
		public static void SetNextControlName(string name) { s_NextName = name; }
		public static string GetNameOfFocusedControl() { return s_Focus == 0 ? "" : s_FocusName; }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
