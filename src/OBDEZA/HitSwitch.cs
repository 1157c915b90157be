/*
 * Hittable switch that steps through a list of materials each time it is hit. The index m_Value
 * picks the material. Two-value mode flips the index between 0 and 1; otherwise it wraps over the
 * whole list. After each change it plays the sound at the same index, if there is one. When
 * m_OnValueChangeFunc is set, it also sends that message, with itself, to the level controller.
 * HandleResetable restores the index saved at Start.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OBDEZA
{
    public class HitSwitch : Hittable
    {
        public string m_OnValueChangeFunc;
        #region event func
        void Start()
        {
            // Saved before any hit changes the value, so HandleResetable can return to the
            // editor-set state.
            m_StartSetValue = m_Value;
            m_Tr = transform;
            m_Renderer = renderer;
            Dbg.Assert(m_Renderer != null, "HitSwitch.Start: failed to get renderer: {0}", name);
            Dbg.Assert(m_Materials.Count > 0, "HitSwitch.Start: material array empty: {0}", name);

            m_Renderer.sharedMaterial = m_Materials[m_Value];
        }
        #endregion

        #region interface
        public override void OnBeHit( HitData data )
        {
            base.OnBeHit(data);

            if( m_TwoValueSwitch )
            {
                // This needs m_Value at 0 or 1 and at least two materials. A start value of 2
                // would flip to -1.
                m_Value = 1 - m_Value;
            }
            else
            {
                // Wraps through every material. With 3 materials the index goes 0, 1, 2, 0.
                m_Value = (m_Value + 1) % m_Materials.Count;
            }

            m_Renderer.sharedMaterial = m_Materials[m_Value];

            string soundName = string.Empty;
            // The sound list may be shorter than the material list. Indexes past its end, and
            // empty names, play nothing.
            if (m_SoundsOnChange.Count > m_Value)
            {
                soundName = m_SoundsOnChange[m_Value];
                if (!string.IsNullOrEmpty(soundName))
                {
                    AudioCtrl.Instance.PlayOneShot(soundName, m_Tr);
                }
            }

            if (!string.IsNullOrEmpty(m_OnValueChangeFunc))
            {
                BaseLvCtrl lvCtrl = LvUtil.GetLvCtrl();
                // The receiver is handed this switch, so it can read Value to get the new index.
                lvCtrl.SendMessage(m_OnValueChangeFunc, this);
            }
        }

        // NEAR DIRTY IMPLEMENT
        public void HandleResetable()
        {
            // Restores the saved index and its material without playing a sound or sending the
            // change message.
            m_Value = m_StartSetValue;
            m_Renderer.sharedMaterial = m_Materials[m_Value];
        }
        #endregion

        #region inspector
        [SerializeField]
        protected bool m_TwoValueSwitch = true;         // false: more than two states

        [SerializeField]
        protected int m_Value = 0;

        [SerializeField]
        protected List<Material> m_Materials;

        [SerializeField]
        protected List<string> m_SoundsOnChange;
        #endregion

        #region prop
        public int Value
        {
            get { return m_Value; }
        }
        #endregion

        #region members
        Renderer m_Renderer;
        Transform m_Tr;
        int m_StartSetValue;
        #endregion
    }
}
