using UnityEngine;

namespace OBDEZA
{
    /// <summary>
    /// Receiver that swaps this renderer's shared material for m_NewMat on a plain or true signal.
    /// False leaves the material unchanged.
    /// </summary>
    public class SR_ChangeMat : BaseReceiver
    {
        public Material m_NewMat;

        public override void OnSignal(bool v, BaseSignaler s)
        {
            if (v)
            {
                OnSignal(s);
            }
        }

        public override void OnSignal(BaseSignaler s)
        {
            renderer.sharedMaterial = m_NewMat;
        }
    }
}
