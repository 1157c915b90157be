/*
 * Receiver that slides its transform's local position, rotation and scale from their current
 * values to m_XformData over m_TotalTime seconds of TimeMgr time. Progress can be reshaped by
 * m_SpdCurve. A plain or true signal starts the move unless one is already running; false halts it
 * where it is. m_CurTime serves as both the elapsed time and the running flag.
 */
using UnityEngine;
using System.Collections;

// slide to xform... xform dicide the target situation
namespace OBDEZA
{
    public class SR_TransformMover : BaseReceiver
    {
        public bool m_AutoActiveGO = false;
        public XformData m_XformData;
        public float m_TotalTime;
        public bool m_UseCurve;
        public AnimationCurve m_SpdCurve;

        private float m_CurTime;

        private IEnumerator m_CurJob;

        #region prop
        /// <summary>
        /// StartCoroutine runs the job up to its first yield, which has already added one frame's
        /// time. Moving is therefore true right after a start, unless that frame time was zero.
        /// </summary>
        public bool Moving
        {
            get { return m_CurTime != 0.0f; }
        }

        public float CurTime
        {
            get { return m_CurTime; }
            // Other code can set this to jump the progress of a running move.
            set { m_CurTime = value; }
        }
        #endregion

        #region sig func
        public override void OnSignal( bool v, BaseSignaler s )
        {
            if (v)
            {
                OnSignal(s);
            }
            else
            {
                if (m_CurJob != null)
                {
                    StopCoroutine(m_CurJob);
                    // The transform stays at its partial pose. Clearing the time makes the next
                    // start slide from that pose over the full duration.
                    m_CurTime = 0.0f;
                    m_CurJob = null;
                }
            }
        }

        public override void OnSignal(BaseSignaler s)
        {
            if (!Moving)
            {
                if (m_AutoActiveGO)
                {
                    // Coroutines cannot be started on an inactive GameObject, so a hidden mover is
                    // shown first.
                    gameObject.SetActive(true);
                }

                m_CurJob = _Job_ExecuteMove();
                StartCoroutine(m_CurJob);
            }
            else
            {
                Dbg.LogWarn("SR_TransformMover.OnSignal: already on moving: {0}", name);
            }
        }
        #endregion

        #region job
        IEnumerator _Job_ExecuteMove()
        {
            Transform tr = transform;

            float t = 0.0f;
            XformData startData = new XformData();
            // The start pose is read once per move, so a move always begins from wherever the
            // object currently sits.
            startData.CopyFrom(tr);

            // With m_TotalTime at 0 or less the loop is skipped and the object snaps straight to
            // the target.
            while (m_CurTime < m_TotalTime)
            {
                // Example: total 2 s and elapsed 0.5 s give t = 0.25, which the curve, if used,
                // remaps before blending.
                t = m_CurTime / m_TotalTime;
                if (m_UseCurve)
                {
                    t = m_SpdCurve.Evaluate(t);
                }

                Vector3 localPos = Vector3.Lerp(startData.pos, m_XformData.pos, t);
                Quaternion localRot = Quaternion.Slerp(startData.rot, m_XformData.rot, t);
                Vector3 localSca = Vector3.Lerp(startData.scale, m_XformData.scale, t);
                tr.localPosition = localPos;
                tr.localRotation = localRot;
                tr.localScale = localSca;

                m_CurTime += TimeMgr.RealScaledDeltaTime;
                yield return 0;
            }

            // The loop exits before t reaches 1, so the exact target is applied here. The time and
            // job are then cleared so Moving reads false.
            m_XformData.Apply(tr);
            m_CurTime = 0.0f;
            m_CurJob = null;
        }
        #endregion
    }
}
