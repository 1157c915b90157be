/*
 * A clickable start control for the first level. Mouse callbacks drive a small State machine that
 * tints the object and plays hint and confirm sounds, and a full press and release on it calls
 * Lv1_Ctrl.OnConfirmStart. It also opens and closes the profiles and credits panels with 0.2 s
 * alpha tweens. Profile toggles move forward or back in z as they are selected, and the choice is
 * stored in ProfileMgr.
 */
using UnityEngine;
using System.Collections;
using OBDEZA;

namespace OBDEZA
{
    public class Lv1_PointToStart : MonoBehaviour
    {
        /// <summary>
        /// Normal goes to MouseDown on press, and MouseDown goes to MouseUp on release. Nothing in
        /// this class leaves MouseUp, so the start is confirmed at most once.
        /// </summary>
        public enum State
        {
            Normal,
            MouseDown,
            MouseUp,
        }

        /// <summary>
        /// The local z a selected profile toggle tweens to. An unselected toggle returns to -100.
        /// </summary>
        public const float PROF_SELECTED_Z = 500f;

        public Color m_NormalColor;
        public Color m_HoverColor;
        public Color m_MouseDownColor;
        public Color m_MouseUpColor;
        public float m_ColorChangeTime = 0.3f;

        public UIPanel m_ProfilesPanel;
        public UIPanel m_SettingsPanel;
        public UIPanel m_CreditsPanel;

        public UIToggle m_Toggle0;
        public UIToggle m_Toggle1;
        public UIToggle m_Toggle2;

        public State m_State;
        public static readonly Color PROF_SELECTED_COLOR = new Color( 0, 0.7176471f, 0.9333333f, 1 );

        private Renderer m_Renderer;

        void Start()
        {
            m_Renderer = renderer;
            m_Renderer.sharedMaterial.color = m_NormalColor;
        }

        void Update()
        {
        }

        void OnMouseEnter()
        {
            if( m_State == State.Normal )
            {
                TweenColor.Begin( gameObject, m_ColorChangeTime, m_HoverColor );
                Singleton<AudioCtrl>.Instance.PlayOneShot( Constants.Audios.Mec_Hint );
            }
        }

        void OnMouseExit()
        {
            // Leaving the object during a press returns the state to Normal, so a release
            // elsewhere does not confirm.
            if( m_State != State.MouseUp )
            {
                TweenColor.Begin( gameObject, m_ColorChangeTime, m_NormalColor );
                m_State = State.Normal;
            }
        }

        void OnMouseOver()
        {
        }

        void OnMouseUp()
        {
            if( m_State == State.MouseDown )
            {
                m_State = State.MouseUp;
                TweenColor.Begin( gameObject, m_ColorChangeTime, m_MouseUpColor );
                Singleton<AudioCtrl>.Instance.PlayOneShot( Constants.Audios.Mec_Confirm );
                var sceneObjGo = LvUtil.GetSceneObjGO();
                var lvCtrl = sceneObjGo.GetComponent<Lv1_Ctrl>();
                Dbg.Assert( lvCtrl != null, "Lv1_PointToStart.OnMouseUp: failed to get Lv1_Ctrl" );
                lvCtrl.OnConfirmStart();
            }
        }

        void OnMouseDown()
        {
            if( m_State == State.Normal )
            {
                m_State = State.MouseDown;
                TweenColor.Begin( gameObject, m_ColorChangeTime, m_MouseDownColor );
            }
        }

        private void Click_Profiles()
        {
            GameObject go = m_ProfilesPanel.gameObject;
            // Returning when the panel is already open avoids restarting the fade. Opening
            // re-applies the toggle layout for the current profile.
            if( go.activeSelf ) return;
            go.SetActive(true);
            TweenAlpha.Begin( go, 0.2f, 1f );
            OnClickProfile( NonBehaviourSingleton<ProfileMgr>.Instance.CurrentDataIdx );
        }

        private void Click_Settings()
        {
        }

        private void Click_Credits()
        {
            GameObject go = m_CreditsPanel.gameObject;
            if( go.activeSelf ) return;
            go.SetActive( true );
            TweenAlpha.Begin( go, 0.2f, 1f );
        }

        public void OnClickCreditsLabel()
        {
            StartCoroutine( _Job_CloseCreditsPanel() );
        }

        private IEnumerator _Job_CloseCreditsPanel()
        {
            GameObject go = m_CreditsPanel.gameObject;
            TweenAlpha.Begin( go, 0.2f, 0f );
            // Waits as long as the alpha tween so the panel finishes fading before it is
            // deactivated. WaitForSeconds uses scaled time.
            yield return new WaitForSeconds( 0.2f );
            go.SetActive( false );
        }

        public void OnClickProfile0()
        {
            OnClickProfile( 0 );
        }

        public void OnClickProfile1()
        {
            OnClickProfile( 1 );
        }

        public void OnClickProfile2()
        {
            OnClickProfile( 2 );
        }

        public void SelectProfile( int idx )
        {
            NonBehaviourSingleton<ProfileMgr>.Instance.SelectData( idx );
        }

        public void OnClickProfile( int idx )
        {
            UIToggle toggle = null;
            // idx must be 0, 1 or 2. Any other value is logged and leaves toggle null, and the
            // lines below dereference it.
            switch( idx )
            {
                case 0:
                    toggle = m_Toggle0;
                    break;
                case 1:
                    toggle = m_Toggle1;
                    break;
                case 2:
                    toggle = m_Toggle2;
                    break;
                default:
                    Dbg.LogErr( "Lv1_PointToStart: OnClickProfile: idx: {0}", idx );
                    break;
            }

            toggle.startsActive = true;
            Dbg.Log( "OnClickProfile: {0}, value:{1}", idx, toggle.value );

            var tr = toggle.transform;
            var lpos = tr.localPosition;
            var toggleGo = tr.gameObject;
            var btn = toggleGo.GetComponent<UIButton>();
            // A toggle that is on becomes the chosen profile, moves to PROF_SELECTED_Z and has its
            // button disabled so it cannot be clicked again. A toggle that is off moves back and
            // is re-enabled. Only the on branch changes ProfileMgr's selection.
            if( toggle.value )
            {
                Vector3 vec = new Vector3( lpos.x, lpos.y, PROF_SELECTED_Z );
                SelectProfile( idx );
                TweenPosition.Begin( toggleGo,
                    0.2f,
                    vec );
                btn.isEnabled = false;
            }
            else
            {
                Vector3 vec = new Vector3( lpos.x, lpos.y, -100 );
                TweenPosition.Begin( toggleGo,
                    0.2f,
                    vec );
                btn.isEnabled = true;
            }
        }

        public void OnCloseProfilePanel()
        {
            StartCoroutine( _Job_CloseProfilePanel() );
        }

        private IEnumerator _Job_CloseProfilePanel()
        {
            GameObject go = m_ProfilesPanel.gameObject;
            TweenAlpha.Begin( go, 0.2f, 0f );
            yield return new WaitForSeconds( 0.2f );
            go.SetActive( false );
        }
    } // class Lv1_PointToStart
} // namespace OBDEZA
