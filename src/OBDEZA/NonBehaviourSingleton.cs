namespace OBDEZA {
	/// <summary>
	/// A plain object singleton: Create() makes the instance and calls Init(), Destroy() calls Fini()
	/// and drops it. Creating again replaces the old instance.
	/// </summary>
	public class NonBehaviourSingleton<T> where T : NonBehaviourSingleton<T>, new() {
		static T	sm_Inst = null;

		public static T Instance {
			get { return sm_Inst; }
		}

		public static bool HasInst {
			get { return sm_Inst != null; }
		}

		public static T Create() {
			Destroy();
			sm_Inst = new T();
			sm_Inst.Init();
			return sm_Inst;
		}

		public static void Destroy() {
			if ( sm_Inst != null ) {
				sm_Inst.Fini();
				sm_Inst = null;
			}
		}

		public virtual void Init() {
		}

		public virtual void Fini() {
		}
	}
}
