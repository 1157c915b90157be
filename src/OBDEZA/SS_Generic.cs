/*
 * Signaler that forwards a value of a supported type to each target's matching OnSignal overload,
 * in array order, passing itself as the sender.
 */
using UnityEngine;

namespace OBDEZA
{
    public class SS_Generic : BaseSignaler
    {
        public virtual void SendSignal(bool v)
        {
            // Entries are used without a check, so every slot in m_Targets must be assigned.
            for (int i = 0; i < m_Targets.Length; ++i)
            {
                BaseReceiver target = m_Targets[i];
                target.OnSignal(v, this);
            }
        }

        public virtual void SendSignal(int v)
        {
            for (int i = 0; i < m_Targets.Length; ++i)
            {
                BaseReceiver target = m_Targets[i];
                target.OnSignal(v, this);
            }
        }

        public virtual void SendSignal(float v)
        {
            for (int i = 0; i < m_Targets.Length; ++i)
            {
                BaseReceiver target = m_Targets[i];
                target.OnSignal(v, this);
            }
        }

        public virtual void SendSignal(string v)
        {
            for (int i = 0; i < m_Targets.Length; ++i)
            {
                BaseReceiver target = m_Targets[i];
                target.OnSignal(v, this);
            }
        }

        /// <summary>
        /// The static type here is object, so the value always reaches the targets' object
        /// overload, even when it holds a bool or number.
        /// </summary>
        public virtual void SendSignalObj(object v)
        {
            for (int i = 0; i < m_Targets.Length; ++i)
            {
                BaseReceiver target = m_Targets[i];
                target.OnSignal(v, this);
            }
        }
    }
}
