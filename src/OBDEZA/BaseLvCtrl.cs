/*
 * Common base for the level controllers. It owns the screen fader, runs timed fade coroutines,
 * draws the fader and aiming cursor for a subclass's OnGUI, tracks the current checkpoint and
 * drives the death-and-respawn sequence. Reset is the hub: it builds a new Fader, optionally
 * starts a fade-in and applies the start blur, and subclasses call base.Reset before their own
 * steps. m_Fader is null until the first Reset, so _DrawFader and every fade job depend on Reset
 * having run.
 */
using UnityEngine;
using System.Collections;

namespace OBDEZA
{
    public class BaseLvCtrl : MonoBehaviour
    {
        /// <summary>
        /// Serialized, so the starting checkpoint comes from the inspector. SetCheckpoint changes
        /// it, and the death sequence and FadeAndTransport read it.
        /// </summary>
        [SerializeField]
        protected int m_CurrentCheckpoint;
        /// <summary>
        /// Replaced on each _PrepareFader call. Fade jobs read this field every frame, so a Reset
        /// during a fade makes the running job drive the new Fader.
        /// </summary>
        protected Fader m_Fader;
        protected EnergyPanel m_EnergyModule;
        [SerializeField]
        protected bool m_FadeInAtStart = true;
        [SerializeField]
        protected float m_BlurAtStart = 45;
        /// <summary>
        /// Total length in seconds of every fade job. With 3, FadeIn holds black for 0.9 s and is
        /// clear by 3 s.
        /// </summary>
        protected float m_FadeTransportTime = 3;

        protected void Awake()
        {
            // add ResetCtrl if we don't have one
            if( GetComponent<ResetCtrl>() == null )
            {
                gameObject.AddComponent<ResetCtrl>();
            }
        }

        protected void Start()
        {
        }

        public int CurrentCheckpoint { get { return m_CurrentCheckpoint; } }

        /// <summary>
        /// True instantiates a fresh panel on every call and keeps the newest in m_EnergyModule.
        /// False removes one panel, clears the field and returns null.
        /// </summary>
        public EnergyPanel EnableEnergyModule( bool bEnable )
        {
            if( bEnable )
            {
                var res = NonBehaviourSingleton<ResMgr>.Instance.GetRes( Constants.Res.EnergyPanel );
                var prefab = res.Get<GameObject>();
                var go = (GameObject) Instantiate( prefab );
                // The false branch finds the panel by this exact name as a direct child of the
                // ArmUI object, so the two must match.
                go.name = "EnergyPanel";
                var armUiGo = GameObject.FindGameObjectWithTag( Constants.Tags.ArmUI );
                Misc.AddChild( armUiGo, go, inheritTransform: true );
                m_EnergyModule = go.GetComponent<EnergyPanel>();
                return m_EnergyModule;
            }
            else
            {
                var armUiGo = GameObject.FindGameObjectWithTag( Constants.Tags.ArmUI );
                if( armUiGo != null )
                {
                    var panelTr = armUiGo.transform.Find( "EnergyPanel" );
                    if( panelTr != null )
                        Destroy( panelTr.gameObject );
                }
                m_EnergyModule = null;
                return null;
            }
        }

        public EnergyPanel GetEnergyModule()
        {
            return m_EnergyModule;
        }

        public void PlayAscensionSound()
        {
            // The Follow variant is given the player's transform, unlike the plain PlayOneShot
            // helpers.
            Singleton<AudioCtrl>.Instance.PlayOneShotFollow( Constants.Audios.Ascension, NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerTr );
        }

        public void PlayDoorSlideSound()
        {
            Singleton<AudioCtrl>.Instance.PlayOneShot( Constants.Audios.DoorSlide );
        }

        public void PlayTriggerSound()
        {
            Singleton<AudioCtrl>.Instance.PlayOneShot( Constants.Audios.Trigger );
        }

        public void PlayLightUpSound()
        {
            Singleton<AudioCtrl>.Instance.PlayOneShot( Constants.Audios.LightUp );
        }

        public void PlayDeathSound()
        {
            Singleton<AudioCtrl>.Instance.PlayOneShotFollow( Constants.Audios.Death, NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerTr );
        }

        public void PlayMechanicalTwistSound()
        {
            Singleton<AudioCtrl>.Instance.PlayOneShot( Constants.Audios.MechanicalTwist );
        }

        public void PlayMecHintSound()
        {
            Singleton<AudioCtrl>.Instance.PlayOneShot( Constants.Audios.Mec_Hint );
        }

        public void PlayMecConfirmSound()
        {
            Singleton<AudioCtrl>.Instance.PlayOneShot( Constants.Audios.Mec_Confirm );
        }

        public void PlayMecBangSound()
        {
            Singleton<AudioCtrl>.Instance.PlayOneShot( Constants.Audios.Mec_Bang );
        }
        
        public void PlayFootstepSound()
        {
            Singleton<AudioCtrl>.Instance.PlayOneShot( Constants.Audios.Footstep1 );
        }

        public void PlaySound( string name )
        {
            Singleton<AudioCtrl>.Instance.PlayOneShot( name );
        }

        /// <summary>
        /// Sets the global Time.timeScale. Fade jobs advance by Time.deltaTime, so 0.5 doubles
        /// their real length and 0 stalls them. _Job_DoDeath counts frames instead, so it is
        /// unaffected.
        /// </summary>
        public void ChangeTimescale( float scale )
        {
            Time.timeScale = scale;
        }

        public void FadeAndTransport()
        {
            // The checkpoint id is captured now, so a SetCheckpoint during the fade does not
            // change the destination.
            StartCoroutine( _Job_FadeAndTransport( m_CurrentCheckpoint ) );
        }

        public void FadeIn()
        {
            // Each fade method starts a new coroutine without stopping earlier ones, so
            // overlapping jobs all write m_Fader.color.
            StartCoroutine( _Job_FadeIn() );
        }

        public void FadeOut()
        {
            StartCoroutine( _Job_FadeOut() );
        }

        public void FadeInOut()
        {
            StartCoroutine( _Job_Fade() );
        }

        public void SetBlur( float v )
        {
            NonBehaviourSingleton<PlayerCtrl>.Instance.SetBlur( v );
        }

        /// <summary>
        /// _GetCheckpoint finds the id as the object named "Checkpoint" plus the id; for example, 2
        /// selects Checkpoint2.
        /// </summary>
        public void SetCheckpoint( int id )
        {
            m_CurrentCheckpoint = id;
        }

        public virtual void OnDeath()
        {
            Dbg.Log( "BaseLvCtrl.OnDeath: already dead: {0}", NonBehaviourSingleton<PlayerCtrl>.Instance.IsDead );
            // IsDead guards re-entry. It stays true until _Job_DoDeath finishes, so further deaths
            // during the sequence are ignored. Every active Shootable-tagged object is expected to
            // carry a BaseGCore.
            if( NonBehaviourSingleton<PlayerCtrl>.Instance.IsDead )
            {
                return;
            }
            NonBehaviourSingleton<PlayerCtrl>.Instance.IsDead = true;

            // notify all shootables to reset
            GameObject[] gos = GameObject.FindGameObjectsWithTag( Constants.Tags.Shootable );
            foreach( var go in gos )
            {
                BaseGCore core = go.GetComponent<BaseGCore>();
                Dbg.Assert( core != null, "BaseLvCtrl.OnDeath: core is null : {0}", go.name );
                core.OnDeath();
            }

            // The death job runs through MainCtrl's CRRFEnd rather than this component's
            // StartCoroutine.
            Singleton<MainCtrl>.Instance.CRRFEnd.Start( _Job_DoDeath() );
        }

        public void SetPlayerInAnim( int val )
        {
            // Any nonzero value freezes control and disables the player's animator; 0 restores
            // both.
            if( val != 0 )
            {
                NonBehaviourSingleton<PlayerCtrl>.Instance.FreezeControl = true;
                NonBehaviourSingleton<PlayerCtrl>.Instance.EnableAnimator = false;
            }
            else
            {
                NonBehaviourSingleton<PlayerCtrl>.Instance.FreezeControl = false;
                NonBehaviourSingleton<PlayerCtrl>.Instance.EnableAnimator = true;
            }
        }

        public void SetPlaylistVolume( float vol )
        {
            Singleton<AudioCtrl>.Instance.SetPlaylistVolume( vol, AudioCtrl.VolumeTransitTime );
        }

        public void SetPlaylistVolume( float vol, float transitTime )
        {
            Singleton<AudioCtrl>.Instance.SetPlaylistVolume( vol, transitTime );
        }

        /// <summary>
        /// Virtual, so the call from _Job_DoDeath also runs a subclass's override.
        /// </summary>
        public virtual void Reset()
        {
            _ExecuteFadeIn();
        }

        /// <summary>
        /// Alpha is forced to 1 and held for the first 30% of m_FadeTransportTime, then lowered
        /// toward 0 until the full time. Each frame's Lerp starts from the current alpha, so the
        /// fall is steeper than linear: at the phase midpoint the ratio is 0.5 and that frame
        /// halves whatever alpha remains. The ratio passes 1 on the last frame and Lerp clamps it,
        /// so alpha ends at exactly 0.
        /// </summary>
        private IEnumerator _Job_FadeIn()
        {
            var t = 0.0f;
            var t0 = m_FadeTransportTime * 0.3f;
            var t1 = m_FadeTransportTime * 1.0f;
            
            // enable fader first
            m_Fader.enabled = true;
            
            var c = m_Fader.color;
            c.a = 1.0f;
            // we need sustain the scene for a while
            while( t < t0 )
            {
                t += Time.deltaTime;
                m_Fader.color = c;
                yield return 0;
            }
            // start fading
            while( t < t1 )
            {
                t += Time.deltaTime;
                c.a = Mathf.Lerp( c.a, 0.0f, ( t - t0 ) / ( t1 - t0 ) );
                m_Fader.color = c;
                yield return 0;
            }

            // disable fader
            m_Fader.enabled = false;
        }

        /// <summary>
        /// Alpha rises from 0 to opaque over the first 80% of m_FadeTransportTime (2.4 s of 3), and
        /// the job then waits out the rest. The fader stays enabled and opaque until another job or
        /// a Reset replaces it.
        /// </summary>
        private IEnumerator _Job_FadeOut()
        {
            var t = 0.0f;
            var t0 = m_FadeTransportTime * 0.8f;
            var t1 = m_FadeTransportTime * 1.0f;

            // enable fader first
            m_Fader.enabled = true;

            var c = m_Fader.color;
            c.a = 0.0f;

            // start fading
            while( t < t0 )
            {
                t += Time.deltaTime;
                c.a = Mathf.Lerp( c.a, 1.0f, t / t0 );
                m_Fader.color = c;
                yield return 0;
            }
            // we need sustain the scene for a while
            while( t < t1 )
            {
                t += Time.deltaTime;
                yield return 0;
            }

            // donot disable fader, leave to fadeout job
        }

        /// <summary>
        /// Three equal phases: with m_FadeTransportTime 3, alpha rises to 1 during roughly 0–1 s,
        /// holds during 1–2 s and falls to 0 during 2–3 s. After that the fader is disabled.
        /// </summary>
        private IEnumerator _Job_Fade()
        {
            var t = 0.0f;
            var t0 = m_FadeTransportTime * 0.333f;
            var t1 = m_FadeTransportTime * 0.666f;
            var t2 = m_FadeTransportTime;
            m_Fader.enabled = true;

            var c = m_Fader.color;
            c.a = 0.0f;

            // start fading
            while( t < t0 )
            {
                t += Time.deltaTime;
                c.a = Mathf.Lerp( c.a, 1.0f, t / t0 );
                m_Fader.color = c;
                yield return 0;
            }
            // we need sustain the scene for a while
            while( t < t1 )
            {
                t += Time.deltaTime;
                yield return 0;
            }

            // start fading
            c.a = 1.0f;
            while( t < t2 )
            {
                t += Time.deltaTime;
                c.a = Mathf.Lerp( c.a, 0.0f, ( t - t1 ) / ( t2 - t1 ) );
                m_Fader.color = c;
                yield return 0;
            }

            m_Fader.enabled = false;
        }

        /// <summary>
        /// Follows the same three phases as _Job_Fade. The player's position is copied to the
        /// checkpoint at 1.5 s of 3, while the screen is dark, and rotation is left as it was.
        /// </summary>
        private IEnumerator _Job_FadeAndTransport( int chkptId )
        {
            var t = 0.0f;
            var t0 = m_FadeTransportTime * 0.333f;
            var t1 = m_FadeTransportTime * 0.666f;
            var t2 = m_FadeTransportTime;

            // chkptId must match an existing Checkpoint object, because its transform is
            // dereferenced in the middle of the fade.
            Transform chkpt = _GetCheckpoint( chkptId );
            m_Fader.enabled = true;

            var c = m_Fader.color;
            c.a = 0.0f;

            // start fading
            while( t < t0 )
            {
                t += Time.deltaTime;
                c.a = Mathf.Lerp( c.a, 1.1f, t / t0 );
                m_Fader.color = c;
                yield return 0;
            }
            // we need sustain the scene for a while
            while( t < m_FadeTransportTime * 0.5f )
            {
                t += Time.deltaTime;
                yield return 0;
            }

            // now transport
            Transform playerTr = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerTr;
            playerTr.position = chkpt.position;

            // we need sustain the scene for a while
            while( t < t1 )
            {
                t += Time.deltaTime;
                yield return 0;
            }

            // start fading
            while( t < t2 )
            {
                t += Time.deltaTime;
                c.a = Mathf.Lerp( c.a, 0.0f, ( t - t1 ) / ( t2 - t1 ) );
                m_Fader.color = c;
                yield return 0;
            }

            // disable fader
            m_Fader.enabled = false;
        }

        /// <summary>
        /// Ramps bloom intensity from its current value to 2.5 over DEATH_WAIT_FF frames, one step
        /// per frame. At i = len/2 the intensity is midway. Shooting stays off for the whole ramp.
        /// </summary>
        protected IEnumerator _Job_DoDeath()
        {
            var bloom = LvUtil.GetBloomCP();
            var oldIntensity = bloom.intensity;
            PlayDeathSound();
            NonBehaviourSingleton<PlayerCtrl>.Instance.AllowShoot = false;
            var len = Constants.Setting.DEATH_WAIT_FF; // 3.5s
            for( var i = 0; i < len; i++ )
            {
                bloom.intensity = Mathf.Lerp( oldIntensity, 2.5f, (float) i / len );
                yield return 0;
            }

            // Order matters here. Objects are reset to the current checkpoint first, then Reset
            // rebuilds the fader and fades in. Only after that is IsDead cleared, so OnDeath stays
            // blocked until the level is restored.
            LvUtil.NotifyReset( m_CurrentCheckpoint );

            Reset();

            NonBehaviourSingleton<PlayerCtrl>.Instance.IsDead = false;
            NonBehaviourSingleton<PlayerCtrl>.Instance.AllowShoot = true;

            NonBehaviourSingleton<PlayerCtrl>.Instance.NotifyRespawn();
        }

        protected void _NullFunction()
        {
        }

        protected Transform _GetCheckpoint( int id )
        {
            // A linear search over active Checkpoint-tagged objects by exact name. With duplicate
            // names the first found is returned, and no match logs an error and yields null.
            GameObject[] gos = GameObject.FindGameObjectsWithTag( Constants.Tags.Checkpoint );
            for( int i = 0; i < gos.Length; i++ )
            {
                GameObject go = gos[i];
                if( go.name == "Checkpoint" + id )
                {
                    return go.transform;
                }
            }
          
            Dbg.LogErr( "BaseLvCtrl._GetCheckpoint: unexpected checkpoint number: {0}, total: {1}", id, gos.Length );
            return null;
        }

        protected void _DrawFader()
        {
            // Covers the whole screen with the fader texture tinted by its color, so alpha sets
            // how dark the screen is. It must be called from OnGUI.
            if( m_Fader.enabled )
            {
                GUIUtil.PushGUIColor( m_Fader.color );
                GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), m_Fader.texture );
                GUIUtil.PopGUIColor();
            }
        }

        /// <summary>
        /// Draws a 64×64 cursor centred on screen, for example at (928, 508) on 1920×1080. The tint
        /// is white unless the ray target is Shootable-tagged: then it is red when its BaseGCore
        /// reports CanLink and yellow otherwise. Such a target must carry a BaseGCore.
        /// </summary>
        protected void _DrawCursor( Texture2D tex = null )
        {
            if( tex == null )
            {
                tex = NonBehaviourSingleton<GameUICtrl>.Instance.CursorTex;
            }
            var hitTr = LvUtil.GetRayTarget();
            bool btargetShootable = hitTr != null && hitTr.CompareTag( Constants.Tags.Shootable );
            // change cursor color according to target
            var cursorColor = Color.white;
            if( btargetShootable )
            {
                var core = hitTr.GetComponent<BaseGCore>();
                cursorColor = core.CanLink() ? Color.red : Color.yellow;
            }

            var sw = Screen.width * 0.5f;
            var sh = Screen.height * 0.5f;
            var r = new Rect( sw - 32, sh - 32, 64, 64 );
            GUIUtil.PushGUIColor( cursorColor );
            GUI.DrawTexture( r, tex );
            GUIUtil.PopGUIColor();
        }

        private void _PrepareFader()
        {
            // A new Fader starts disabled and white, so nothing is drawn until a fade job enables
            // it.
            m_Fader = new Fader();
            m_Fader.texture = Singleton<ConfigData>.Instance.FaderTex;
        }

        protected void _ExecuteFadeIn()
        {
            _PrepareFader();
            if( m_FadeInAtStart )
            {
                FadeIn();
            }
            // Blur is applied whether or not the fade-in runs.
            SetBlur( m_BlurAtStart );
        }
    }
    
    /// <summary>
    /// Plain data read by _DrawFader: enabled gates drawing, and the alpha of color sets opacity.
    /// </summary>
    public class Fader
    {
        public Texture2D texture;
        public Color color = Color.white;
        public bool enabled;
    }
} // namespace OBDEZA
