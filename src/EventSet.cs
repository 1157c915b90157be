/*
 * Routes named events to subscriber slots. SubscribeEvent files each new slot in a per-name
 * SkipList ordered by SubscribeSlotComparer. FireEvent walks that list and calls each valid slot
 * until one returns STOP. Slots that return KILLME are removed once the walk ends.
 * UnsubscribeEvent called during delivery only marks the slot invalid and queues it, and the
 * outermost FireEvent removes the queue once the depth counter is back at zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventSet {
	public EventSet() {
		m_connections = new Dictionary<string, SkipList<SubscribeSlot> >();
		m_slotComparer = new SubscribeSlotComparer();
	}

	public bool EnableAutoRelease {
		get { return m_bEnableAutoRelease; }
		set { m_bEnableAutoRelease = value; }
	}

	/// <summary>
	/// Callbacks may fire further events, so the depth counter tracks nesting, and only the call
	/// that brings it back to zero drains m_toDelSlot.
	/// </summary>
	public void FireEvent( EvtArg arg ) {
		if ( !m_bMuted ) {
			m_FireEventDepth++;

			string evtName = arg.Name;
			SkipList<SubscribeSlot>	subSlots = null;
			List<SubscribeSlot>		delSlots = null;
			bool result = m_connections.TryGetValue( evtName, out subSlots );
			if ( result ) {
				foreach ( var slot in subSlots ) {
					// Slots unsubscribed during this delivery stay in the list but are flagged
					// invalid, so they are skipped here.
					if ( slot.Valid ) {
						SubscribeSlot.RES ret = slot.OnEvent( arg );
						if ( ret == SubscribeSlot.RES.KILLME ) {
							if ( delSlots == null ) {
								delSlots = new List<SubscribeSlot>();
							}
							delSlots.Add( slot );
						}
						else if ( ret == SubscribeSlot.RES.STOP ) {
							break;
						}
					}
				}

				// KILLME removals wait until the foreach has ended, so the list is not changed
				// while it is being enumerated.
				if ( delSlots != null ) {
					foreach ( var slot in delSlots ) {
						subSlots.Remove(slot);
					}
				}
			}

			// handle those unsubscribed in callback
			m_FireEventDepth--;
			if ( m_FireEventDepth == 0 ) {
				foreach ( var slot in m_toDelSlot ) {
					_DoUnsubscribeEvent( slot );
				}
				m_toDelSlot.Clear();
			}
		}

		// The argument is released even when muted, unless EnableAutoRelease was turned off.
		if ( arg.AutoRelease && m_bEnableAutoRelease ) {
			arg.Release();
		}
	}

	public SubscribeSlot SubscribeEvent( string evtName, SubscribeSlot.CallbackFunc func ) {
		return SubscribeEvent( evtName, func, SubscribeSlot.DEFAULT_PRIORITY );
	}

	public SubscribeSlot SubscribeEvent( string evtName, SubscribeSlot.CallbackFunc func, int priority  ) {
		SubscribeSlot slot = new SubscribeSlot( evtName, func, priority );

		SkipList<SubscribeSlot> subscribers = null;
		bool result = m_connections.TryGetValue( evtName, out subscribers );

		if ( !result ) {
			// first subscriber
			subscribers =  SkipList<SubscribeSlot>.Acquire( m_slotComparer );
			subscribers.Add(slot);
			m_connections.Add( evtName, subscribers );
		}
		else {
			subscribers.Add(slot);
		}

		return slot;
	}

	// for those who even don't remember the event name
	public void UnsubscribeEvent( SubscribeSlot slot ) {
		// Outside any delivery the slot can be removed at once.
		if ( m_FireEventDepth == 0 ) {
			_DoUnsubscribeEvent(slot);
			return;
		}

		string evtName = slot.GetEventName();
		// Entries are never removed from m_connections, so a slot made by SubscribeEvent always
		// finds its list here.
		SkipList<SubscribeSlot> allSlots = m_connections[evtName];
		foreach ( var eachSlot in allSlots ) {
			if ( eachSlot == slot ) {
				// Checking Valid keeps a slot from being queued twice when it is unsubscribed more
				// than once in one delivery.
				if ( eachSlot.Valid ) {
					eachSlot.Valid = false;
					m_toDelSlot.Add(slot);
				}
				// if slot.Valid is false, the slot has been added to 'm_toDelSlot'
				return;
			}
		}
		Dbg.LogErr("EventSet.UnsubscribeEvent: cannot find slot: <" + slot.GetEventName() + ", " + slot.m_uid + ">");
	}

	public void SetMute( bool bMute ) {
		m_bMuted = bMute;
	}

	void _DoUnsubscribeEvent( SubscribeSlot slot ) {
		string evtName = slot.GetEventName();
		SkipList<SubscribeSlot> allSlots = m_connections[evtName];
		allSlots.Remove(slot);
	}

	int											m_FireEventDepth;			// busy flag: set when event is delivering. (for deferring UnsubscribeEvent)
	List<SubscribeSlot>							m_toDelSlot = new List<SubscribeSlot>();	// list of slots that should be unsubscribed after finish delivering event
	Dictionary<string, SkipList<SubscribeSlot> >	m_connections;
	SubscribeSlotComparer						m_slotComparer;

	const bool		VALID_SLOT = true;
	const bool		INVALID_SLOT = false;

	bool			m_bMuted;		// when m_bMuted == true, the event set will stop firing events but still unsubscribing
	bool			m_bEnableAutoRelease = true;
}
