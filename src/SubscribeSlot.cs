using UnityEngine;
using System.Collections.Generic;
using System;

public class SubscribeSlotComparer : IComparer<SubscribeSlot> {
	public int Compare( SubscribeSlot lhs, SubscribeSlot rhs ) {
		// note that larger priority means handling later
		int lPriority = lhs.GetPriority();
		int rPriority = rhs.GetPriority();
		int v = Math.Sign( rPriority - lPriority );
		return v == 0 ? lhs.m_uid - rhs.m_uid : v;
	}
}

public class SubscribeSlot {
	public enum RES {
		DONE,			// every thing is fine
		KILLME,			// kill the slot ( auto-unsubscrbe )
		STOP,			// stop firing the event ( for who do not want the event to be delivered to other slots )
	}

	public delegate	RES CallbackFunc( EvtArg arg );


	public const int DEFAULT_PRIORITY = 0;

	public static int	UID = 0;		// shared among all instances

	public int			m_uid;			// uid less than the same priority is called earlier




	public SubscribeSlot( string evtName, CallbackFunc func ) : this(evtName, func, DEFAULT_PRIORITY) {}


	public SubscribeSlot( string evtName, CallbackFunc func, int priority ) {
		m_evtName = evtName;
		m_callback = func;
		m_priority = priority;

		m_uid = UID++;

		m_bValidFlag = true;
	}

	public RES OnEvent( EvtArg arg ) {
		return m_callback( arg );
	}

	public string GetEventName() {
		return m_evtName;
	}

	public int GetPriority() {
		return m_priority;
	}

	public bool Valid {
		get { return m_bValidFlag; }
		set { m_bValidFlag = value; }
	}

	int				m_priority;
	CallbackFunc	m_callback;
	string			m_evtName;
	bool			m_bValidFlag = true;
}
