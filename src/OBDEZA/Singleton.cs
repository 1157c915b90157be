using UnityEngine;

namespace OBDEZA {
	/// <summary>
	/// A scene component that is reached through T.Instance once it has woken up.
	/// Awake registers it and calls Init(), OnDestroy calls Fini() and unregisters it.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : Singleton<T> {
		static T	sm_Inst = null;

		public static T Instance {
			get { return sm_Inst; }
		}

		public static bool HasInst {
			get { return sm_Inst != null; }
		}

		public virtual void Init() {
		}

		public virtual void Fini() {
		}

		protected void Awake() {
			sm_Inst = (T)this;
			Init();
		}

		protected void OnDestroy() {
			Fini();
			if ( sm_Inst == this ) {
				sm_Inst = null;
			}
		}
	}
}
