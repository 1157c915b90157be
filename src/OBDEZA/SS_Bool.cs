/*
 * Signaler that sends m_Value to every target on Tick, then flips it when m_ToggleOnSend is set,
 * so repeated ticks alternate (true, false, true from the default). With m_ByTrigger, the player
 * entering its trigger ticks it. Non-player colliders are ignored.
 */
using UnityEngine;

namespace OBDEZA
{
    public class SS_Bool : BaseSignaler
    {
        public bool m_ByTrigger = false;
        public bool m_ToggleOnSend = true;
        public bool m_Value = true;
        public bool m_AutoDisableCollider = true;			// just prevent re-enter Trigger

        #region func

        #region sig func
        public override void Tick()
        {
            for (int i = 0; i < m_Targets.Length; ++i)
            {
                BaseReceiver target = m_Targets[i];
                Dbg.Assert(target != null, "SS_Bool.Tick: name:{0}, idx{1} is null", name, i);

                target.OnSignal(m_Value, this);
            }

            if (m_ToggleOnSend)
            {
                // The flip happens after all targets are signalled, so every target in one tick
                // gets the same value.
                m_Value = !m_Value;
            }
        }
        #endregion


        void OnTriggerEnter(Collider c)		// how i wish abstract unity class..
        {
            if( false == LvUtil.IsPlayer(c) ){
                return;
            }

            if( m_ByTrigger ){
                Tick();
            }
            // This runs after any player entry, even when m_ByTrigger is off, so the trigger fires
            // at most once.
            if (m_AutoDisableCollider)
            {
                collider.enabled = false;
            }
        }
        #endregion
    }
}
