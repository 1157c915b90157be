/*
 * On a checkpoint reset, rewinds the Animation, samples it so the pose snaps to the start, then
 * stops it.
 */
using UnityEngine;

namespace OBDEZA
{
    public class ResetAnimation : Resetable
    {
        Animation m_Anim;
        void Start()
        {
            base.Start();
            m_Anim = animation;
        }

        public override void Handle(int checkPointId)
        {
            base.Handle(checkPointId);

            m_Anim.Rewind();
            m_Anim.Sample();
            m_Anim.Stop();
        }
    }
}
