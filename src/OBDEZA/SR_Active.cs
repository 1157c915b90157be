/*
 * Receiver that flips its GameObject's active state on a plain signal. A bool signal makes the
 * object active or inactive to match the bool, acting only when it differs.
 */
using UnityEngine;

namespace OBDEZA
{
    public class SR_Active : BaseReceiver
    {
        public override void OnSignal(bool v, BaseSignaler s)
        {
            if (gameObject.activeSelf != v)
            {
                OnSignal(s);
            }
        }

        public override void OnSignal(BaseSignaler s)
        {
            gameObject.SetActive(!gameObject.activeSelf);
        }
    }
}
