/*
 * Receiver that, on a plain signal, sets the Rigidbody's isKinematic and useGravity to the
 * configured values. Each value is written only when its m_Affect flag is on. A bool signal is not
 * overridden here, so it reaches the base warning.
 */
using UnityEngine;

namespace OBDEZA
{
    public class SR_Rigidbody : BaseReceiver
    {
        public bool	m_AffectKinematic = true;
	    public bool m_AffectUseGravity = true;

        public bool m_IsKinematic = false;
        public bool m_UseGravity = true;

        private Rigidbody m_Rb;

        #region event func
        void Start()
        {
            m_Rb = rigidbody;
            Dbg.Assert(m_Rb != null, "SR_Rigidbody.Start: rigidbody is null");
        }
        #endregion

        #region sig func
        public override void OnSignal(BaseSignaler s)
        {
            // With m_AffectKinematic off, the body's current kinematic state is kept untouched.
            if( m_AffectKinematic ){
                m_Rb.isKinematic = m_IsKinematic;
            }
            if( m_AffectUseGravity ){
                m_Rb.useGravity = m_UseGravity;
            }
        }
        #endregion
    }
}
