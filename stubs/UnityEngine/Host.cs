// Part of the engine stand-in (UnityEngine): the host that does the engine's part - scene bookkeeping, lifecycle
// messages, the frame loop, level loading, fed input and the recorded screen/output. The only non-engine API here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static List<GameObject> s_Objects = new List<GameObject>();
		internal static List<Component> s_Comps = new List<Component>();
		internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
		internal static Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
		internal static double s_Time, s_FixedAcc;
		internal static float s_Delta;
		internal static int s_Frame;
		internal static bool s_InFixed, s_Live, s_HadLevel;
		internal static string s_LoadPending;
		static Dictionary<string, int> s_Levels = new Dictionary<string, int>();
		static GameObject s_MouseOver, s_MouseDown;
		static Dictionary<ValueTuple<Type, string>, MethodInfo[]> s_Methods = new Dictionary<ValueTuple<Type, string>, MethodInfo[]>();

		// builds the named level's objects (called by LoadScene and Application.LoadLevel)
		public static Action<string> SceneBuilder;
		// length of one frame of Step, in seconds of real time
		public static float FrameTime = 1f / 60f;
		// what the last frame's OnGUI calls drew, one line each
		public static readonly List<string> Screen = new List<string>();
		// every line printed through Print (logs, sounds)
		public static readonly List<string> Output = new List<string>();
		// the project's script execution order: a listed type's event functions run after (positive) or before
		// (negative) those of unlisted ones, which keep creation order
		public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

		public static void Print(string line)
		{
			Console.WriteLine(line);
			Output.Add(line);
		}

		// destroys every object (OnDestroy runs) and clears resources, input, screen, output, time and level
		public static void Reset()
		{
			s_Live = true;
			foreach (GameObject go in s_Objects.ToArray())
				if (go.m_Transform.m_Parent == null)
					DestroyNow(go);
			s_Live = false;
			s_Objects.Clear();
			s_Comps.Clear();
			s_Coroutines.Clear();
			s_Destroys.Clear();
			s_Resources.Clear();
			s_Levels.Clear();
			s_Time = s_FixedAcc = 0;
			s_Delta = 0f;
			s_Frame = 0;
			s_LoadPending = null;
			s_HadLevel = false;
			s_MouseOver = s_MouseDown = null;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 1f / 60f;
			FrameTime = 1f / 60f;
			Application.s_LevelName = "";
			UnityEngine.Screen.lockCursor = false;
			Input._Reset();
			GUI._Reset();
			Screen.Clear();
			Output.Clear();
		}

		public static void RegisterResource(string name, Object asset)
		{
			s_Resources[name] = asset;
			if (asset is GameObject)
				MakeAsset((GameObject)asset);
		}

		// takes a prefab out of the scene: no lifecycle, not found by Find*
		internal static void MakeAsset(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			Subtree(go, all);
			foreach (GameObject g in all) {
				g.m_Asset = true;
				s_Objects.Remove(g);
				foreach (Component c in g.m_Comps)
					s_Comps.Remove(c);
			}
		}

		// loads a level at once (as Application.LoadLevel does at the end of a frame); as in the engine, the first
		// level after Reset gets no OnLevelWasLoaded
		public static void LoadScene(string name)
		{
			_Load(name);
			s_Live = false;
		}

		// runs frames of FrameTime; objects made outside Step/LoadScene (e.g. prefabs before RegisterResource) get
		// their Awake/OnEnable at the start of the next frame
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
				_Frame();
		}

		// input fed to the next frames
		public static void Hold(params KeyCode[] keys) { foreach (KeyCode k in keys) Input.s_Held.Add(k); }
		public static void Release(params KeyCode[] keys) { foreach (KeyCode k in keys) Input.s_Held.Remove(k); }
		public static void ReleaseAll() { Input.s_Held.Clear(); Input.s_Axes.Clear(); }
		public static void SetAxis(string name, float value) { Input.s_Axes[name] = value; }
		public static void Type(string text) { Input.s_Typed += text; }
		public static void Click(string caption) { GUI.s_Clicks.Add(caption); }

		// ---- frame loop
		static void _Frame()
		{
			_Sweep();
			s_Frame++;
			s_Delta = FrameTime * Time.timeScale;
			s_Time += s_Delta;
			Input._NewFrame();
			_StartPass();
			float fdt = Time.fixedDeltaTime;
			s_FixedAcc += s_Delta;
			while (fdt > 0f && s_FixedAcc + 1e-5 >= fdt) {
				s_FixedAcc -= fdt;
				s_InFixed = true;
				_Pass("FixedUpdate");
				Physics.Simulate(fdt);
				s_InFixed = false;
			}
			_StartPass();
			_Pass("Update");
			_Coroutines(0);
			_Pass("LateUpdate");
			_Mouse();
			GUI._Begin();
			Event.s_Current = Input._MakeEvent();
			_Pass("OnGUI");
			Event.s_Current = null;
			Screen.Clear();
			Screen.AddRange(GUI.s_Lines);
			_Coroutines(2);
			for (int guard = 0; guard < 100; guard++) {
				List<KeyValuePair<Object, double>> due = s_Destroys.FindAll(d => d.Value <= s_Time + 1e-6);
				if (due.Count == 0)
					break;
				s_Destroys.RemoveAll(d => d.Value <= s_Time + 1e-6);
				foreach (KeyValuePair<Object, double> d in due)
					DestroyNow(d.Key);
			}
			if (s_LoadPending != null) {
				string n = s_LoadPending;
				s_LoadPending = null;
				_Load(n);
			}
			s_Live = false;
		}

		static void _Load(string name)
		{
			s_Live = true;
			foreach (GameObject go in s_Objects.ToArray())
				if (go.m_Transform.m_Parent == null && !go.m_Keep)
					DestroyNow(go);
			int level;
			if (!s_Levels.TryGetValue(name, out level))
				s_Levels[name] = level = s_Levels.Count;
			Application.s_LevelName = name;
			bool first = !s_HadLevel;
			s_HadLevel = true;
			s_Live = false;
			if (SceneBuilder != null)
				SceneBuilder(name);
			_Sweep();
			if (!first)
				foreach (GameObject go in s_Objects.ToArray())
					if (!go.m_Destroyed)
						Send(go, "OnLevelWasLoaded", level);
		}

		// Awake/OnEnable of everything created while the loop was not running (or during a scene build)
		static void _Sweep()
		{
			s_Live = true;
			foreach (Component c in s_Comps.ToArray())
				Wake(c);
		}

		static bool _Runs(MonoBehaviour mb) { return mb.m_Started && mb.enabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy; }

		static void _StartPass()
		{
			foreach (Component c in s_Comps.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Started || !mb.m_Awoken || !mb.enabled || mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
					continue;
				mb.m_Started = true;
				IEnumerator r = CallIf(mb, "Start") as IEnumerator;
				if (r != null)
					mb.StartCoroutine(r);
			}
		}

		static void _Pass(string message)
		{
			int o;
			foreach (Component c in s_Comps.OrderBy(k => ExecutionOrder.TryGetValue(k.GetType(), out o) ? o : 0).ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && _Runs(mb))
					CallIf(mb, message);
			}
		}

		static void _Coroutines(int phase)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (!c.m_Done && !c.m_Owner.m_Destroyed && c._Ready(phase))
					c._Advance();
			s_Coroutines.RemoveAll(c => c.m_Done || c.m_Owner.m_Destroyed);
		}

		// OnMouse* messages to the collider under the screen centre, seen from the camera tagged MainCamera
		static void _Mouse()
		{
			GameObject over = null;
			GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
			RaycastHit hit;
			if (cam != null && Physics.Raycast(new Ray(cam.transform.position, cam.transform.forward), out hit, 1000f, Physics.DefaultRaycastLayers))
				over = hit.collider.gameObject;
			if (over != s_MouseOver) {
				if (s_MouseOver != null)
					s_MouseOver.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
				s_MouseOver = over;
				if (over != null)
					over.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
			}
			if (over != null)
				over.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
			if (over != null && Input.GetMouseButtonDown(0)) {
				s_MouseDown = over;
				over.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			}
			if (s_MouseDown != null && Input.GetMouseButtonUp(0)) {
				GameObject d = s_MouseDown;
				s_MouseDown = null;
				d.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			}
		}

		// ---- lifecycle
		internal static void Wake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || !s_Live || mb.m_Destroyed || mb.m_GameObject.m_Asset || !mb.m_GameObject.activeInHierarchy)
				return;
			if (!mb.m_Awoken) {
				mb.m_Awoken = true;
				CallIf(mb, "Awake");
			}
			if (mb.enabled && !mb.m_OnEnabled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) {
				mb.m_OnEnabled = true;
				CallIf(mb, "OnEnable");
			}
		}

		internal static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_OnEnabled)
				return;
			mb.m_OnEnabled = false;
			CallIf(mb, "OnDisable");
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			List<GameObject> all = new List<GameObject>();
			Subtree(go, all);
			foreach (GameObject g in all)
				foreach (Component c in g.m_Comps.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (active)
						Wake(c);
					else if (mb != null) {
						Disable(mb);
						mb.StopAllCoroutines();
					}
				}
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null)
				return;
			GameObject go = o as GameObject;
			Component comp = o as Component;
			if (go == null && comp == null) {
				o.m_Destroyed = true;
				return;
			}
			if (comp is Transform)
				return;
			List<Component> comps = new List<Component>();
			List<GameObject> all = new List<GameObject>();
			if (go != null) {
				Subtree(go, all);
				foreach (GameObject g in all)
					comps.AddRange(g.m_Comps);
			}
			else
				comps.Add(comp);
			foreach (Component c in comps)
				if (c is MonoBehaviour)
					Disable((MonoBehaviour)c);
			foreach (Component c in comps)
				if (c is MonoBehaviour && ((MonoBehaviour)c).m_Awoken && !c.m_Destroyed)
					CallIf(c, "OnDestroy");
			foreach (Component c in comps) {
				c.m_Destroyed = true;
				s_Comps.Remove(c);
			}
			if ((object)comp != null)	// comp is already marked destroyed here, so not the engine's ==
				comp.m_GameObject.m_Comps.Remove(comp);
			else {
				Transform p = go.m_Transform.m_Parent;
				if (p != null)
					p.m_Children.Remove(go.m_Transform);
				foreach (GameObject g in all) {
					g.m_Destroyed = true;
					s_Objects.Remove(g);
				}
			}
		}

		internal static void Subtree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
				Subtree(t.m_GameObject, into);
		}

		// ---- messages by reflection (private and inherited methods, zero or one argument)
		internal static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			MethodInfo[] m;
			if (!s_Methods.TryGetValue((type, name), out m)) {
				m = new MethodInfo[2];
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						int n = mi.GetParameters().Length;
						if (mi.Name == name && n <= 1 && !mi.IsGenericMethodDefinition && m[n] == null)
							m[n] = mi;
					}
				s_Methods[(type, name)] = m;
			}
			return withArg ? m[1] ?? m[0] : m[0] ?? m[1];
		}

		internal static object Invoke(object target, MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
				args = new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try {
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException.ToString());
			}
			catch (ArgumentException e) {
				Debug.LogError("Failed to call " + m.Name + ": " + e.Message);
			}
			return null;
		}

		// a message without argument (lifecycle), if the script has it
		internal static object CallIf(object target, string name)
		{
			MethodInfo m = FindMethod(target.GetType(), name, false);
			return m == null || m.GetParameters().Length > 0 ? null : Invoke(target, m, null);
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			if (go.m_Destroyed || !go.activeInHierarchy)
				return false;
			bool any = false;
			foreach (Component c in go.m_Comps.ToArray()) {
				MethodInfo m = c is MonoBehaviour && !c.m_Destroyed ? FindMethod(c.GetType(), name, arg != null) : null;
				if (m != null) {
					any = true;
					Invoke(c, m, arg);
				}
			}
			return any;
		}
	}
}
