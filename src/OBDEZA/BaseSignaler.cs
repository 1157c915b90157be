/*
 * Base for components that push signals to an editor-assigned list of BaseReceiver targets. Tick
 * and the SendSignal overloads are virtual hooks whose base versions only log a warning, so a
 * subclass must override the ones it uses. SetData and GetData form an indexed data slot that does
 * nothing here and returns null. When the object is selected in the editor, red lines are drawn
 * from it to each assigned target.
 */
using UnityEngine;

namespace OBDEZA
{
    public class BaseSignaler : MonoBehaviour
    {
        /// <summary>
        /// Subclasses walk this array from index 0 upward, so the order here is the order in which
        /// receivers get the signal.
        /// </summary>
        [SerializeField]
        protected BaseReceiver[] m_Targets;		// for trigger which don't use SOD, leave it empty in editor

        #region func

        #region sig func
        public virtual void Tick()
        {
            Dbg.LogWarn("BaseSignal.Tick: ain't be here: {0}", name);
        }

        public virtual void SendSignal(bool v)
        {
            Dbg.LogWarn("BaseSignal.SendSignal: ain't be here: {0}", name);
        }

        public virtual void SendSignal(int v)
        {
            Dbg.LogWarn("BaseSignal.SendSignal: ain't be here: {0}", name);
        }

        public virtual void SendSignal(float v)
        {
            Dbg.LogWarn("BaseSignal.SendSignal: ain't be here: {0}", name);
        }

        public virtual void SendSignal(string v)
        {
            Dbg.LogWarn("BaseSignal.SendSignal: ain't be here: {0}", name);
        }

        public virtual void SendSignalObj(object v)
        {
            Dbg.LogWarn("BaseSignal.SendSignal: ain't be here: {0}", name);
        }
        #endregion

        public virtual void SetData(int idx, object o)
        {

        }

        public virtual object GetData(int idx)
        {
            return null;
        }

        public virtual void OnDrawGizmosSelected()
        {
            Transform tr = transform;

            // The gizmo colour is shared editor state, so it is saved here and restored after
            // drawing. Otherwise later gizmo code would inherit red.
            Color oriColor = Gizmos.color;
            Gizmos.color = Color.red;

            for (int i = 0; i < m_Targets.Length; ++i)
            {
                BaseReceiver target = m_Targets[i];
                // Unassigned slots are skipped, so an array with holes still draws without
                // throwing.
                if (target != null)
                {
                    Transform targetTr = target.transform;
                    Gizmos.DrawLine(tr.position, targetTr.position);
                }
            }

            Gizmos.color = oriColor;
        }
        #endregion
    }
}
