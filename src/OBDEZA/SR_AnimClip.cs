/*
 * Receiver that plays an assigned AnimationClip on a plain or true signal and stops it on false.
 * The clip is addressed by its name, so the Animation must hold a state under that name.
 */
using UnityEngine;

namespace OBDEZA
{
    public class SR_AnimClip : BaseReceiver
    {
        public AnimationClip m_Clip;

        private Animation m_Anim;

        void Start()
        {
            m_Anim = animation;
            Dbg.Assert(null != m_Clip, "SR_AnimClip.Start: anim clip is null: {0}", name);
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
                // Only the clip's own state is stopped; other states on the Animation are left
                // alone.
                if (m_Anim.IsPlaying(m_Clip.name))
                {
                    m_Anim.Stop(m_Clip.name);
                }
            }
        }

        public override void OnSignal(BaseSignaler s)
        {
            m_Anim.Play(m_Clip.name);
        }
        #endregion
    }
}
