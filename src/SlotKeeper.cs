/*
 * Records every subscription it makes together with the EventSet that issued it, so UnsubAll can
 * cancel them all in the order they were added and then forget them; the returned slot also serves
 * as the caller's handle.
 */
using OBDEZA;
using System.Collections.Generic;

public class SlotKeeper
{
    List<Pair<EventSet, SubscribeSlot>> m_slots = new List<Pair<EventSet, SubscribeSlot>>();

    public SlotKeeper() { }

    public SubscribeSlot Add(EventSet set, string evtName, SubscribeSlot.CallbackFunc cb) {
        SubscribeSlot slot = set.SubscribeEvent(evtName, cb);
        m_slots.Add(new Pair<EventSet, SubscribeSlot>(set, slot));
        return slot;
    }
    public SubscribeSlot Add(EventSet set, string evtName, SubscribeSlot.CallbackFunc cb, int priority) {
        SubscribeSlot slot = set.SubscribeEvent(evtName, cb, priority);
        m_slots.Add(new Pair<EventSet, SubscribeSlot>(set, slot));
        return slot;
    }

    public void UnsubAll() {
        foreach (var rec in m_slots) {
            var set = rec.first;
            var slot = rec.second;

            set.UnsubscribeEvent(slot);
        }

        m_slots.Clear();
    }
}
