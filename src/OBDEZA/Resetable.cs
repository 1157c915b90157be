/*
 * Base for checkpoint reset behaviours. Start registers with the level's ResetCtrl, and subclasses
 * that declare their own Start must call this one.
 */
using UnityEngine;

namespace OBDEZA
{
    public class Resetable : MonoBehaviour
    {
        protected void Start()
        {
            ResetCtrl resetCtrl = LvUtil.GetResetCtrl();
            resetCtrl.Add(this);
        }

        public bool CanHandle(int checkpointId)
        {
            // Tests bit checkpointId of the mask. For example, mask 6 accepts checkpoints 1 and 2,
            // and the default ~0 accepts all of them.
            if ((m_HandleMask & (1 << checkpointId)) != 0)
            {
                return true;
            }

            return false;
        }

        public virtual void Handle(int checkPointId) { }

        [SerializeField]
        protected int m_HandleMask = ~0;
    }
}
