/*
 * Receiver that plays the named clip on this object's Animation when it gets a plain or true
 * signal. On false it stops that clip if it is playing.
 */
using UnityEngine;

namespace OBDEZA
{
    public class SR_Anim : BaseReceiver
    {
        public string m_AnimName;

        private Animation m_Anim;

        void Start()
        {
            // Cached in Start, so signals must arrive after Start has run.
            m_Anim = animation;
            Dbg.Assert(!string.IsNullOrEmpty(m_AnimName), "SR_Anim.Start: anim name is empty");
        }

        #region sig override
        public override void OnSignal(bool v, BaseSignaler s)
        {
            if (v)
            {
                OnSignal(s);
            }
            else
            {
                // Only this clip is stopped; other clips playing on the same Animation keep
                // running.
                if (m_Anim.IsPlaying(m_AnimName))
                {
                    m_Anim.Stop(m_AnimName);
                }
            }
        }

        public override void OnSignal(BaseSignaler s)
        {
            m_Anim.Play(m_AnimName);
        }
        #endregion
    }
}
