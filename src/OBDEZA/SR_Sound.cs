/*
 * Receiver that plays m_SoundName through AudioCtrl, following this transform, on a plain or true
 * signal, with an optional delay. On false it stops that sound for this transform.
 */
using UnityEngine;

namespace OBDEZA
{
    public class SR_Sound : BaseReceiver
    {
        public string m_SoundName;
        public float m_Delay = 0.0f;
        private Transform m_Tr;

        #region event func
        void Start()
        {
            m_Tr = transform;
        }
        #endregion

        #region sigl func
        public override void OnSignal( bool v, BaseSignaler s )
        {
            if (v)
            {
                OnSignal(s);
            }
            else
            {
                // toggle off the sound..
                AudioCtrl.Instance.StopSound(m_SoundName, m_Tr );
            }
        }

        public override void OnSignal(BaseSignaler s)
        {
            Dbg.Log("ToPlaySound: {0}", m_SoundName);
            // Only an exact 0 takes the undelayed call. Every other value, including a negative
            // one, goes to the delayed overload.
            if (m_Delay == 0.0f)
            {
                AudioCtrl.Instance.PlayOneShotFollow(m_SoundName, m_Tr);
            }
            else
            {
                AudioCtrl.Instance.PlayOneShotFollow(m_SoundName, m_Delay, m_Tr);
            }
        }
        #endregion
    }
}
