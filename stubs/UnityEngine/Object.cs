// Part of the engine stand-in (UnityEngine): the object model (Object, GameObject, Component, Behaviour,
// ScriptableObject), written from the callers. Lifecycle and scene bookkeeping live in Host.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Object
	{
		static int s_NextId;
		[NonSerialized] internal int m_Id = ++s_NextId;
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] internal string m_Name = "";

		public string name
		{
			get { Component c = this as Component; return c != null && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
			set { Component c = this as Component; if (c != null && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
		}
		public int GetInstanceID() { return m_Id; }
		internal Object _Copy() { Object o = (Object)MemberwiseClone(); o.m_Id = ++s_NextId; return o; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return m_Id; }
		public override bool Equals(object o) { return o == null ? m_Destroyed : (o is Object && this == (Object)o); }

		// destroyed objects compare equal to null, as in the engine
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.m_Destroyed, bn = (object)b == null || b.m_Destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj != null) Host.s_Destroys.Add(new KeyValuePair<Object, double>(obj, Host.s_Time + t)); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
			if (go != null)
				go.transform.root.gameObject.m_Keep = true;
		}

		public static Object Instantiate(Object original) { return Clone.Instantiate(original, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone.Instantiate(original, position, rotation); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> r = new List<T>();
			// Only registered components are scanned, so asking for GameObject or ScriptableObject
			// returns an empty array in this stub, whereas the engine also finds loaded objects of
			// those types.
			foreach (Component c in Host.s_Comps)
				if (c is T && !c.m_Destroyed && c.m_GameObject.activeInHierarchy)
					r.Add((T)(Object)c);
			return r.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_Comps = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal bool m_ActiveSelf = true, m_Keep, m_Asset;
		/// <summary>
		/// Tag is a plain field that accepts any string here; the engine throws when a tag that is
		/// not defined in the project is assigned.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name, params Type[] components)
		{
			m_Name = name;
			Host.s_Objects.Add(this);
			m_Transform = new Transform();
			_Attach(m_Transform);
			foreach (Type t in components)
				AddComponent(t);
		}

		internal void _Attach(Component c)
		{
			c.m_GameObject = this;
			m_Comps.Add(c);
			if (!m_Asset)
				Host.s_Comps.Add(c);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get { return m_ActiveSelf && !m_Destroyed && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (value == m_ActiveSelf)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy)
				Host.ActiveChanged(this, !was);
		}
		/// <summary>
		/// Any string is compared as it is; the engine reports an error when the tag is not defined
		/// in the project.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rq in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!rq.m_Type0.IsAbstract && GetComponent(rq.m_Type0) == null)
					AddComponent(rq.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			Clone.FillSerialized(c, 0);
			_Attach(c);
			Host.Wake(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Comps)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}
		public T GetComponent<T>() { foreach (Component c in m_Comps) if (c is T) return (T)(object)c; return default(T); }
		public T[] GetComponents<T>() { List<T> r = new List<T>(); foreach (Component c in m_Comps) if (c is T) r.Add((T)(object)c); return r.ToArray(); }
		public T GetComponentInChildren<T>() { T[] a = _InChildren<T>(false, true); return a.Length > 0 ? a[0] : default(T); }
		public T[] GetComponentsInChildren<T>() { return _InChildren<T>(false, false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _InChildren<T>(includeInactive, false); }
		internal T[] _InChildren<T>(bool inactive, bool first)
		{
			List<T> r = new List<T>();
			List<GameObject> all = new List<GameObject>();
			Host.Subtree(this, all);
			foreach (GameObject go in all) {
				if (!inactive && !go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_Comps)
					if (c is T) { r.Add((T)(object)c); if (first) return r.ToArray(); }
			}
			return r.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Host.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// shortcuts of the old API
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public static GameObject Find(string name)
		{
			string[] seg = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Host.s_Objects.ToArray()) {
				if (go.m_Name != seg[0] || !go.activeInHierarchy || (seg.Length > 1 && go.m_Transform.m_Parent != null))
					continue;
				Transform t = seg.Length > 1 ? go.m_Transform.Find(seg[1]) : go.m_Transform;
				if (t != null && t.m_GameObject.activeInHierarchy)
					return t.m_GameObject;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { GameObject[] a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
		/// <summary>
		/// An unknown tag yields an empty array in this stub, while the engine throws a
		/// UnityException for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> r = new List<GameObject>();
			foreach (GameObject go in Host.s_Objects)
				if (go.tag == tag && !go.m_Destroyed && go.activeInHierarchy)
					r.Add(go);
			return r.ToArray();
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public bool CompareTag(string t) { return m_GameObject.tag == t; }

		public Rigidbody rigidbody { get { return m_GameObject.rigidbody; } }
		public Collider collider { get { return m_GameObject.collider; } }
		public Animation animation { get { return m_GameObject.animation; } }
		public Renderer renderer { get { return m_GameObject.renderer; } }
		public Light light { get { return m_GameObject.light; } }
		public Camera camera { get { return m_GameObject.camera; } }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (value == m_Enabled)
					return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && m_GameObject != null) {
					if (value)
						Host.Wake(mb);
					else
						Host.Disable(mb);
				}
			}
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.m_Name = "";
			Clone.FillSerialized(so, 0);
			Host.CallIf(so, "Awake");
			Host.CallIf(so, "OnEnable");
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
