/*
 * Drives the game loop. Init creates the non-behaviour managers and four coroutine containers.
 * Update runs the real-frame begin step, then as many fixed-size steps as the accumulated time
 * allows, then the real-frame end step. Level loading runs as a coroutine on the fixed-frame-end
 * container, fading bloom before the scene switch, and each loaded level is recorded in the
 * current profile. Fini only sets a flag; the managers are torn down in the next LateUpdate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace OBDEZA {
	public class MainCtrl : Singleton<MainCtrl> {
		const float FixedDeltaTime = Constants.Setting.FIXED_FRAME_INTERVAL;

		private int	m_CurLevel = 1;
		private bool m_isLoadingLevel = false;
		private bool m_bDestroying = false;

		WaitForEndOfFrame		m_WaitForEnd = new WaitForEndOfFrame();
		float					m_ElapsedTime;					// elapsed time

		CRCont					m_CR_RFBeg;		// Coroutine that should be executed at the beginning of each real frame update
		CRCont					m_CR_RFEnd;		// Coroutine that should be executed at the end of each real frame update
		CRCont					m_CR_FFBeg;		// Coroutine that should be executed at the beginning of each fixed frame update
		CRCont					m_CR_FFEnd;		// Coroutine that should be executed at the end of each fixed frame update

		public override void Init ()
		{
			// _DestroyNonBehaviourSingletons destroys these managers in exactly the reverse of
			// this creation order.
			NonBehaviourSingleton<PoolMgr>.Create();
			GlobalEventSet.Instance.SetMute( false );
			NonBehaviourSingleton<TimeMgr>.Create();
			NonBehaviourSingleton<ResMgr>.Create();
			NonBehaviourSingleton<ProfileMgr>.Create();
			NonBehaviourSingleton<InputCtrl>.Create();
			NonBehaviourSingleton<PlayerCtrl>.Create();
			NonBehaviourSingleton<GameUICtrl>.Create();
			NonBehaviourSingleton<DMGCtrl>.Create();

			_InitCRConts();

			StartCoroutine( _Job_AtEndOfFrame() );

			// Keeps this object, and so the managers' update calls, alive across level loads.
			DontDestroyOnLoad( gameObject );

			Screen.lockCursor = true;
		}

		void _DestroyNonBehaviourSingletons() {
			NonBehaviourSingleton<DMGCtrl>.Destroy();
			NonBehaviourSingleton<GameUICtrl>.Destroy();
			NonBehaviourSingleton<PlayerCtrl>.Destroy();
			NonBehaviourSingleton<InputCtrl>.Destroy();
			NonBehaviourSingleton<ProfileMgr>.Destroy();
			NonBehaviourSingleton<ResMgr>.Destroy();
			NonBehaviourSingleton<TimeMgr>.Destroy();
			NonBehaviourSingleton<PoolMgr>.Destroy();
		}

		public override void Fini () {
			m_bDestroying = true;
		}

		void OnGUI() {
			DbgWatcher.OnGUI( Singleton<ConfigData>.Instance.DbgSkin );
		}

		void Update() {
			if ( !Singleton<ConfigData>.Instance.AllowUpdate ) {
				return;
			}

			// A left click re-locks the cursor after it has been released.
			if ( !Screen.lockCursor && Input.GetMouseButtonDown(0) ) {
				Screen.lockCursor = true;
			}

			_RealFrameUpdateBegin();

			m_ElapsedTime += Time.deltaTime;

			// Capping the backlog limits how many fixed steps one long frame can trigger.
			if ( m_ElapsedTime > Constants.Setting.MAX_ELAPSED_THRESHOLD ) {
				Dbg.LogWarn("MainCtrl.Update: ElpasedTime exceed threshold: {0}, at FF {1}", m_ElapsedTime, TimeMgr.FixedFrameCount );
				m_ElapsedTime = Constants.Setting.MAX_ELAPSED_THRESHOLD;
			}

			// until we catch up with the fixed frame rate
			while ( m_ElapsedTime > FixedDeltaTime ) {
				// do fixed frame logic here
				// note that TimeMgr is a member of the NBSingleton, so it does not affect the unity engine Time
				if ( Singleton<ConfigData>.Instance.AllowFixedUpdate) {
					_FixedFrameUpdate();
				}
				// This runs even when fixed updates are disabled, because it is what subtracts the
				// interval; skipping it would keep the loop from ending.
				_OnFixedFrameEnd();
			}

			_OnRealFrameUpdateEnd();
		}

		void FixedUpdate() {
			NonBehaviourSingleton<PlayerCtrl>.Instance.FixedUpdate();

		}

		void LateUpdate() {
			// Teardown happens here rather than in Fini, and a destroying frame skips the normal
			// late updates.
			if ( m_bDestroying ) {
				_DestroyNonBehaviourSingletons();
			}
			else {
				NonBehaviourSingleton<PlayerCtrl>.Instance.OnLateUpdate();
				NonBehaviourSingleton<InputCtrl>.Instance.OnLateUpdate();
			}
		}

		void OnLevelWasLoaded() {
			NonBehaviourSingleton<PlayerCtrl>.Instance.OnLevelWasLoaded();

			var curLvl = Application.loadedLevelName;
			var curProf = NonBehaviourSingleton<ProfileMgr>.Instance.CurrentData;
			// Returning to the start level does not overwrite saved progress, except when the
			// saved level is the last level.
			if ( curLvl == Constants.Level.StartLevel && curProf.CurrentLevel != Constants.Level.LastLevel ) {
				return;
			}
			curProf.CurrentLevel = curLvl;
			NonBehaviourSingleton<ProfileMgr>.Instance.SaveData();
		}

		public int CurLevel {
			get { return m_CurLevel;}
			set { m_CurLevel = value; }
		}

		public CRCont CRRFBeg {
			get { return m_CR_RFBeg; }
		}
		public CRCont CRRFEnd {
			get { return m_CR_RFEnd; }
		}
		public CRCont CRFFBeg {
			get { return m_CR_FFBeg; }
		}
		public CRCont CRFFEnd {
			get { return m_CR_FFEnd; }
		}


		public void StartLoadLevel( string lvName ) {
			// Requests are ignored while a load is running, so only the first level name is used.
			if ( m_isLoadingLevel) {
				return;
			}
			m_isLoadingLevel = true;
			CRFFEnd.Start( _Job_LoadLevel(lvName) );
		}

		IEnumerator _Job_AtEndOfFrame() {
			while ( true ) {
				yield return m_WaitForEnd;
			}
		}

		IEnumerator _Job_LoadLevel( string lvName ) {
			PlayerCtrl player = NonBehaviourSingleton<PlayerCtrl>.Instance;
			ConfigData cfg = Singleton<ConfigData>.Instance;
			float oldSpd = cfg.PlayerSpd;
			cfg.PlayerSpd = 1.0f;
			player.AllowShoot = false;

			FastBloom bloom = NonBehaviourSingleton<PlayerCtrl>.Instance.CamTr.GetComponent<FastBloom>();
			float oldIntensity = bloom.intensity;

			Singleton<AudioCtrl>.Instance.PlayOneShot( Constants.Audios.Ascension );
			var lvCtrl = LvUtil.GetLvCtrl();
			lvCtrl.FadeOut();
			for ( int i = 0; i < Constants.Setting.SWITCH_LEVEL_WAIT_FF; i++ ) {
				// t runs from 0 to (N-1)/N, so bloom approaches 2.5 but does not reach it before
				// the load.
				float t = ((float)i)/Constants.Setting.SWITCH_LEVEL_WAIT_FF;
				bloom.intensity = Mathf.Lerp( oldIntensity, 2.5f, t );
				yield return 0;
			}

			player.AllowShoot = true;
			cfg.PlayerSpd = oldSpd;
			// Shooting, speed and the loading flag are restored before LoadLevel, so the new level
			// starts with the old player speed.
			m_isLoadingLevel = false;
			Application.LoadLevel( lvName );
		}

		void _InitCRConts() {
			m_CR_RFBeg = new CRCont();
			m_CR_RFEnd = new CRCont();
			m_CR_FFBeg = new CRCont();
			m_CR_FFEnd = new CRCont();
		}

		void _RealFrameUpdateBegin() {
			m_CR_RFBeg.Execute();
			NonBehaviourSingleton<InputCtrl>.Instance.OnRFUpdate();
		}

		void _FixedFrameUpdate() {
			NonBehaviourSingleton<TimeMgr>.Instance.OnFFUpdate();

			m_CR_FFBeg.Execute();
		}

		void _OnFixedFrameEnd() {
			m_CR_FFEnd.Execute();
			m_ElapsedTime -= FixedDeltaTime;
		}

		void _OnRealFrameUpdateEnd() {
			NonBehaviourSingleton<TimeMgr>.Instance.OnRFUpdate();

			NonBehaviourSingleton<PlayerCtrl>.Instance.OnRFUpdate();
			NonBehaviourSingleton<GameUICtrl>.Instance.OnRFUpdate();

			m_CR_RFEnd.Execute();
		}
	}
}
