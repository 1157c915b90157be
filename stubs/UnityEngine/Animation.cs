// Part of the engine stand-in (UnityEngine): Animation/Animator record what is played (no clips run), AnimationClip,
// AnimationCurve with linear interpolation, written from the callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public AnimationClip() { }
		public AnimationClip(string name) { m_Name = name; }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		[NonSerialized] internal string m_Playing;
		[NonSerialized] internal List<string> m_Queue = new List<string>();

		/// <summary>
		/// Stays true until Stop, since no clip runs out here; in Unity it turns false once the
		/// clip ends.
		/// </summary>
		public bool isPlaying { get { return m_Playing != null; } }
		public bool Play() { return clip != null && Play(clip.name); }
		/// <summary>
		/// Returns true for any name, even one with no clip, where Unity returns false when the
		/// animation cannot be played.
		/// </summary>
		public bool Play(string animation)
		{
			m_Playing = animation;
			m_Queue.Clear();
			return true;
		}
		public void PlayQueued(string animation)
		{
			if (m_Playing == null)
				m_Playing = animation;
			else
				m_Queue.Add(animation);
		}
		// playing, or queued to play next
		public bool IsPlaying(string name) { return m_Playing == name || m_Queue.Contains(name); }
		public void Stop() { m_Playing = null; m_Queue.Clear(); }
		public void Stop(string name)
		{
			m_Queue.Remove(name);
			if (m_Playing == name) {
				m_Playing = m_Queue.Count > 0 ? m_Queue[0] : null;
				if (m_Queue.Count > 0)
					m_Queue.RemoveAt(0);
			}
		}
		/// <summary>
		/// Rewind and Sample do nothing here; in Unity they rewind the clips and sample their
		/// current state.
		/// </summary>
		public void Rewind() { }
		public void Sample() { }
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		// linear between keys (sorted by time), held flat outside them
		public float Evaluate(float time)
		{
			if (keys.Length == 0)
				return 0f;
			Keyframe[] k = (Keyframe[])keys.Clone();
			Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
			if (time <= k[0].time)
				return k[0].value;
			for (int i = 1; i < k.Length; i++)
				if (time <= k[i].time) {
					float span = k[i].time - k[i - 1].time;
					// A straight-line blend between the two keys; Unity's curve interpolates using
					// the keys' tangents.
					return span <= 0f ? k[i].value : Mathf.Lerp(k[i - 1].value, k[i].value, (time - k[i - 1].time) / span);
				}
			return k[k.Length - 1].value;
		}
	}

	public struct AnimatorStateInfo
	{
		internal int m_Hash;
		internal string m_Name;
		public int nameHash { get { return m_Hash; } }
		public bool IsName(string name)
		{
			return Animator.StringToHash(name) == m_Hash || (m_Name != null && (m_Name == name || m_Name.EndsWith("." + name)));
		}
	}

	// parameters and the state last played, per layer; no state machine runs
	public class Animator : Behaviour
	{
		public float speed = 1f;
		[NonSerialized] Dictionary<int, object> m_Params = new Dictionary<int, object>();
		[NonSerialized] Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();

		// FNV-1a over the UTF-16 code units
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name)
				h = (h ^ c) * 16777619;
			return (int)h;
		}

		T _Get<T>(int id) { object v; return m_Params.TryGetValue(id, out v) && v is T ? (T)v : default(T); }
		public void SetTrigger(int id) { m_Params[id] = true; }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetBool(int id, bool value) { m_Params[id] = value; }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public bool GetBool(int id) { return _Get<bool>(id); }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public void SetInteger(int id, int value) { m_Params[id] = value; }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }

		public void Play(int stateNameHash, int layer = -1) { m_States[Math.Max(layer, 0)] = new AnimatorStateInfo { m_Hash = stateNameHash }; }
		public void Play(string stateName, int layer = -1)
		{
			m_States[Math.Max(layer, 0)] = new AnimatorStateInfo { m_Hash = StringToHash(stateName), m_Name = stateName };
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo s;
			return m_States.TryGetValue(layerIndex, out s) ? s : default(AnimatorStateInfo);
		}
		/// <summary>
		/// Always false, where Unity reports whether the layer is in a transition.
		/// </summary>
		public bool IsInTransition(int layerIndex) { return false; }
	}
}
