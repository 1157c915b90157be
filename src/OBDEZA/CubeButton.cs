/*
 * Mouse-driven 3D button. It tints its material with TweenColor on hover, press and release, and
 * plays optional sounds. On release it calls m_FunctionName by SendMessage on m_Target, or on its
 * own object when no target is set. A three-state machine (Normal, MouseDown, MouseUp) gates the
 * mouse events. In Button mode the button returns to Normal 0.2 s after a click. In Toggle mode
 * each click flips Value between 0 and 1, and the button stays in MouseUp while Value is 1.
 */
using UnityEngine;
using System.Collections;

namespace OBDEZA
{
    public class CubeButton : MonoBehaviour
    {
        public enum Mode
        {
            Button = 0,       // click it down
            Toggle,            // click it, up state keep then you toggle it again to down

            END
        }

        public enum State
        {
            Normal = 0,
            MouseDown,
            MouseUp
        }


        public Mode m_BtnMode = Mode.Toggle;
        public float m_ColorChangeTime = 0.3f;
        public Color m_NormalColor;
        public Color m_HoverColor;
        public Color m_MouseDownColor;
        public Color m_MouseUpColor;
        public string m_HoverSnd;
        public string m_ClickSnd;
        public GameObject m_Target = null;
        public string m_FunctionName;

        #region prop
        /// <summary>
        /// In Toggle mode this alternates 0, 1, 0 on each click. The setter stores any value given.
        /// </summary>
        public int Value
        {
            get { return m_BtnValue; }
            set { m_BtnValue = value; }
        }

        public Mode BtnMode
        {
            get { return m_BtnMode; }
        }
        #endregion

        void Start()
        {
            m_Renderer = renderer;
            // Writing sharedMaterial changes the material asset itself, so every renderer sharing
            // it also takes the normal colour.
            m_Renderer.sharedMaterial.color = m_NormalColor;

            Dbg.Assert(!string.IsNullOrEmpty(m_FunctionName), "CubeButton.Start: m_FunctionName is empty: {0}", name);
        }

        void Update()
        {

        }

        void OnMouseEnter()
        {
            // Hover feedback applies only from Normal, so the pressed or toggled-on colour is
            // never overwritten by a hover tint.
            if (m_State == State.Normal)
            {
                TweenColor.Begin(this.gameObject, m_ColorChangeTime, m_HoverColor);
                if (!string.IsNullOrEmpty(m_HoverSnd))
                {
                    AudioCtrl.Instance.PlayOneShot(m_HoverSnd);
                }
            }
        }


        void OnMouseExit()
        {
            // in case Player drag mouse from button to his bg or other UI items
            if (m_State != State.MouseUp)
            {
                _ToNormalState();
            }
        }

        void OnMouseOver()
        {
        }

        void OnMouseUp()
        {
            // A release counts only after a press on this button. Leaving the button while pressed
            // resets to Normal, so releasing afterwards does nothing.
            if (m_State == State.MouseDown)
            {
                m_State = State.MouseUp;
                TweenColor.Begin(this.gameObject, m_ColorChangeTime, m_MouseUpColor);
                if (!string.IsNullOrEmpty(m_ClickSnd))
                {
                    AudioCtrl.Instance.PlayOneShot(m_ClickSnd);
                }

                GameObject target = m_Target == null ? gameObject : m_Target;
                // The message goes out before the toggle below. On the first toggle click, a
                // receiver reading Value therefore still sees 0, and Value becomes 1 afterwards.
                target.SendMessage(m_FunctionName);	// allow call this function in self script

                if (m_BtnMode == CubeButton.Mode.Button)
                {
                    StartCoroutine(_Job_Recover());
                }
                else
                {
                    _ToggleBtnValue();
                    // Value back at 0 means the toggle was switched off, so the visuals and state
                    // return to Normal. At 1 the button stays in MouseUp, and OnMouseExit leaves
                    // it there.
                    if (m_BtnValue == 0) _ToNormalState();
                }
            }
        }

        void _ToggleBtnValue()
        {
            // Maps 0 to 1 and 1 to 0.
            m_BtnValue = 1 - m_BtnValue;
        }

        void OnMouseDown()
        {
            // In Toggle mode a press is accepted from MouseUp too, so a second click can switch
            // the button off. In Button mode presses are ignored until _Job_Recover brings the
            // state back to Normal.
            if (m_State == State.Normal || (m_State == State.MouseUp && m_BtnMode == Mode.Toggle))
            {
                m_State = State.MouseDown;
                TweenColor.Begin(this.gameObject, m_ColorChangeTime, m_MouseDownColor);
            }
        }

        void _ToNormalState()
        {
            TweenColor.Begin(this.gameObject, m_ColorChangeTime, m_NormalColor);
            m_State = State.Normal;
        }

        IEnumerator _Job_Recover()
        {
            // we have problem over abnormal mouse enter/leave, for Workaround this we delay 0.2 seconds when button on.
            yield return new WaitForSeconds(0.2f);

            _ToNormalState();
        }


        Renderer m_Renderer;

        /// <summary>
        /// Starts at Normal, the enum's zero value.
        /// </summary>
        State m_State;
        int m_BtnValue;
    }
}
