// Part of the engine stand-in (UnityEngine): Instantiate's deep copy and the filling of serialized fields
// (what the engine's serializer leaves in fields a script left null), written from the callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Clone
	{
		const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		// a field the serializer keeps: public or [SerializeField], not [NonSerialized]; engine classes keep all
		static bool _Kept(FieldInfo f)
		{
#pragma warning disable SYSLIB0050
			if (f.IsStatic || (f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly)
#pragma warning restore SYSLIB0050
				return false;
			return f.DeclaringType.Assembly == s_Engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static IEnumerable<FieldInfo> _Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(ALL))
					if (_Kept(f))
						yield return f;
		}

		static bool _SerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
				&& !t.Assembly.FullName.StartsWith("System") && t.GetConstructor(Type.EmptyTypes) != null;
		}
		static bool _IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		// empty list / empty array / "" / new instance where a serialized field is null
		internal static void FillSerialized(object obj, int depth)
		{
			// Nested classes are filled only to depth 6 here, where Unity's serializer goes down
			// to its depth limit of 10, so deeper null fields stay null in this stub.
			if (depth > 6)
				return;
			foreach (FieldInfo f in _Fields(obj.GetType())) {
				if (f.DeclaringType.Assembly == s_Engine || f.GetValue(obj) != null)
					continue;
				Type t = f.FieldType;
				object v = null;
				if (t == typeof(string))
					v = "";
				else if (t.IsArray && t.GetArrayRank() == 1)
					v = Array.CreateInstance(t.GetElementType(), 0);
				else if (_IsList(t) || _SerializableClass(t)) {
					v = Activator.CreateInstance(t);
					if (!_IsList(t))
						FillSerialized(v, depth + 1);
				}
				if (v != null)
					f.SetValue(obj, v);
			}
		}

		static object _Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType)
				return v;
			Object o = v as Object;
			if (o != null) {
				Object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			Type t = v.GetType();
			if (t.IsArray) {
				Array a = (Array)v, r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					r.SetValue(_Copy(a.GetValue(i), map, depth), i);
				return r;
			}
			if (_IsList(t)) {
				IList r = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
					r.Add(_Copy(e, map, depth));
				return r;
			}
			// Past depth 8 the copy gets the original's own instance of a serializable class, so
			// clone and original share it. Unity instead gives each clone its own instances.
			if (_SerializableClass(t) && depth < 8) {
				object r = Activator.CreateInstance(t);
				_CopyFields(v, r, map, depth + 1);
				return r;
			}
			return v;
		}

		static void _CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in _Fields(from.GetType())) {
				object v = f.GetValue(from);
				Type t = v == null ? null : v.GetType();
				// a class the serializer doesn't know keeps what the copy's constructor made
				if (t != null && !t.IsValueType && !(v is string) && !(v is Object) && !t.IsArray && !_IsList(t) && !_SerializableClass(t))
					continue;
				f.SetValue(to, _Copy(v, map, depth));
			}
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			Component oc = original as Component;
			GameObject og = oc != null ? oc.m_GameObject : original as GameObject;
			if (og == null) {
				Object copy = original._Copy();
				_CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = _CloneTree(og, null, map);
			root.m_Name = og.m_Name + "(Clone)";
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component && !(kv.Key is Transform))
					_CopyFields(kv.Key, kv.Value, map, 0);
			if (position.HasValue) {
				root.m_Transform.m_LocalPosition = position.Value;
				root.m_Transform.m_LocalRotation = rotation;
			}
			else {
				root.m_Transform.m_LocalPosition = og.m_Transform.position;
				root.m_Transform.m_LocalRotation = og.m_Transform.rotation;
			}
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Value is Component)
					Host.Wake((Component)kv.Value);
			return map[original];
		}

		static GameObject _CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.m_Name);
			map[src] = go;
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_ActiveSelf = src.m_ActiveSelf;
			Transform st = src.m_Transform, t = go.m_Transform;
			map[st] = t;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			if (parent != null) {
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in src.m_Comps) {
				if (c is Transform)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				go._Attach(n);
				map[c] = n;
			}
			foreach (Transform ch in st.m_Children)
				_CloneTree(ch.m_GameObject, t, map);
			return go;
		}
	}
}
