/*
 * Shows and spends the player's energy. A link shot costs CORE_COST with a core or EMPTY_COST
 * without, and each gun-core bullet request costs SHOOT_COST or is refused. Update turns
 * PlayerCtrl.AllowShoot off below EMPTY_COST and back on at or above it. OnDestroy restores
 * shooting and drops the event subscriptions.
 */
using UnityEngine;

namespace OBDEZA {
	public class EnergyPanel : MonoBehaviour {
		public const float CORE_COST = 4f;
		public const float EMPTY_COST = 1f;
		public const float SHOOT_COST = 0.5f;

		public float Energy {
			get { return m_CurEnergy; }
			set {
				m_CurEnergy = value;
				_SetEnergyText( m_CurEnergy );
			}
		}

		private Transform		m_Tr;
		private UILabel			m_ValueLabel;
		private float			m_CurEnergy = 100;
		private bool			m_ForbidShoot = false;

		private SlotKeeper		m_ConnKeeper = new SlotKeeper();

		// Use this for initialization
		void Awake() {
			m_Tr = transform;
			var valueTr = m_Tr.Find("BG/Value");
			Dbg.Assert( valueTr != null, "EnergyPanel.Start: cannot find Value lable" );
			m_ValueLabel = valueTr.GetComponent<UILabel>();

			m_ConnKeeper.Add( GlobalEventSet.Instance, EvtAfterShootLink.SNAME, _OnAfterShootLink );
			m_ConnKeeper.Add( GlobalEventSet.Instance, ReqGunCoreShootBullet.SNAME, _OnReq_GunCoreShootBullet);
		}

		// Update is called once per frame
		void Update () {
			// m_ForbidShoot records the last state sent, so PlayerCtrl is written only when the
			// threshold is crossed.
			if ( m_CurEnergy >= EMPTY_COST && m_ForbidShoot ) {
				_AllowShoot();
			}
			else if ( m_CurEnergy < EMPTY_COST && !m_ForbidShoot ) {
				_ForbidShoot();
			}
		}

		void _SetEnergyText( float v ) {
			m_ValueLabel.text = v.ToString("F0");
		}

		void _AllowShoot() {
			m_ForbidShoot = false;
			NonBehaviourSingleton<PlayerCtrl>.Instance.AllowShoot = true;
		}

		void _ForbidShoot() {
			m_ForbidShoot = true;
			NonBehaviourSingleton<PlayerCtrl>.Instance.AllowShoot = false;
		}

		void OnDestroy() {
			if ( m_ForbidShoot ) {
				_AllowShoot();
			}
			m_ConnKeeper.UnsubAll();
		}

		SubscribeSlot.RES _OnAfterShootLink( EvtArg e ) {
			var evt = (EvtAfterShootLink)e;
			if ( evt.core != null ) {
				Energy -= CORE_COST;
			}
			else {
				Energy -= EMPTY_COST;
			}
			return SubscribeSlot.RES.DONE;
		}

		SubscribeSlot.RES _OnReq_GunCoreShootBullet( EvtArg e ) {
			ReqGunCoreShootBullet evt = (ReqGunCoreShootBullet)e;
			// This needs strictly more than EMPTY_COST. At 1.5 a shot leaves 1.0, and the next
			// request is refused even though Update still allows link shots at 1.0.
			if ( m_CurEnergy > EMPTY_COST ) {
				Energy -= SHOOT_COST;
			}
			else {
				evt.m_AllowGunCoreShoot = false;
			}
			return SubscribeSlot.RES.DONE;
		}
	}
}
