// Part of the engine stand-in (UnityEngine): script components and coroutines (MonoBehaviour, Coroutine,
// yield instructions), written from the callers. The frame loop that drives them is in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal int m_Kind;	// 0 next frame, 1 seconds, 2 end of frame, 4 another coroutine
		internal int m_Frame;
		internal double m_Until;
		internal Coroutine m_WaitFor;

		// may it go on in this phase (0 after Update, 2 end of frame)?
		internal bool _Ready(int phase)
		{
			switch (m_Kind) {
			case 0: return phase == 0 && Time.frameCount > m_Frame;
			case 1: return phase == 0 && Time.frameCount > m_Frame && Host.s_Time + 1e-5 >= m_Until;
			case 4: return phase == 0 && m_WaitFor.m_Done;
			default: return phase == m_Kind;
			}
		}

		// runs until the next yield that waits
		internal void _Advance()
		{
			while (m_Stack.Count > 0 && !m_Done) {
				IEnumerator e = m_Stack.Peek();
				bool more;
				try {
					more = e.MoveNext();
				}
				catch (Exception ex) {
					Debug.LogError(ex.ToString());
					m_Done = true;
					return;
				}
				if (!more) {
					m_Stack.Pop();
					continue;
				}
				object y = e.Current;
				m_Frame = Time.frameCount;
				if (y is IEnumerator) {
					m_Stack.Push((IEnumerator)y);
					continue;
				}
				Coroutine c = y as Coroutine;
				if (c != null) {
					if (c.m_Done)
						continue;
					m_Kind = 4;
					m_WaitFor = c;
				}
				else if (y is WaitForSeconds) {
					m_Kind = 1;
					m_Until = Host.s_Time + ((WaitForSeconds)y).m_Seconds;
				}
				else
					m_Kind = y is WaitForEndOfFrame ? 2 : 0;
				return;
			}
			m_Done = true;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_Awoken, m_Started, m_OnEnabled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { m_Owner = this, m_Root = routine };
			if (routine == null)
				c.m_Done = true;
			else {
				c.m_Stack.Push(routine);
				Host.s_Coroutines.Add(c);
				c._Advance();
			}
			return c;
		}
		public void StopCoroutine(IEnumerator routine) { _Stop(c => c.m_Root == routine); }
		public void StopAllCoroutines() { _Stop(c => true); }
		void _Stop(Predicate<Coroutine> which)
		{
			foreach (Coroutine c in Host.s_Coroutines)
				if (c.m_Owner == (object)this && which(c))
					c.m_Done = true;
		}

	}
}
