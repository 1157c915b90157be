/*
 * Lazily creates a single shared EventSet on first access to Instance and returns that same one
 * afterwards.
 */
using UnityEngine;

public class GlobalEventSet {
	static EventSet	sm_evtSet = null;

	public static EventSet Instance {
		get {
			if ( sm_evtSet == null ) {
				Dbg.Log( "GlobalEventSet.Init" );
				sm_evtSet = new EventSet();
			}
			return sm_evtSet;
		}
	}
}
