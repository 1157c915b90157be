/*
 * Signaler that sends a valueless signal to each target on Tick. With m_ByTrigger, the player
 * entering its trigger ticks it. Non-player colliders are ignored.
 */
using UnityEngine;

namespace OBDEZA
{
    public class SS_Null : BaseSignaler
    {
        public bool m_ByTrigger = false;
        public bool m_AutoDisableCollider = true;			// just prevent re-enter Trigger

        #region func

        #region sig func
        public override void Tick()
        {
            for (int i = 0; i < m_Targets.Length; ++i)
            {
                BaseReceiver target = m_Targets[i];
                Dbg.Assert(target != null, "SS_Null.Tick: name:{0}, idx{1} is null", name, i);

                target.OnSignal(this);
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
            // The collider is turned off after a player entry even when m_ByTrigger is off, so
            // re-entering does nothing.
            if (m_AutoDisableCollider)
            {
                collider.enabled = false;
            }
        }
        #endregion
    }
}
