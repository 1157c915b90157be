using UnityEngine;

namespace OBDEZA
{
    /// <summary>
    /// Receiver that sends the message m_Func to m_Target on any plain or bool signal, ignoring the
    /// bool's value.
    /// </summary>
    public class SR_CallFunc : BaseReceiver
    {
        public GameObject m_Target;
        public string m_Func;

        public override void OnSignal(bool v, BaseSignaler s)
        {
            OnSignal(s);
        }

        public override void OnSignal(BaseSignaler s)
        {
            m_Target.SendMessage(m_Func);
        }
    }
}
