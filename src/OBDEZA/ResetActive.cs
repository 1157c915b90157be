/*
 * Resetable that, on a checkpoint reset, sets its GameObject active or inactive according to
 * m_ResetActiveTo.
 */
using UnityEngine;

namespace OBDEZA
{
    public class ResetActive : Resetable
    {
        public bool m_ResetActiveTo;

        void Start()
        {
            base.Start();
        }

        public override void Handle(int checkPointId)
        {
            base.Handle(checkPointId);

            gameObject.SetActive(m_ResetActiveTo);
        }
    }
}
