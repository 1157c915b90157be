/*
 * While linked, fires pooled bullets from this core toward the aim point on each physics step
 * where the shoot input is held and the interval has passed. Each shot first fires a
 * ReqGunCoreShootBullet event through GlobalEventSet and reads m_AllowGunCoreShoot to decide
 * whether shooting is allowed. The link drops on unlink input or when the player is farther than
 * m_UnlinkDist.
 */
using UnityEngine;

namespace OBDEZA
{
	public class GunCore : BaseGCore
	{
		public bool m_IsLinked;
		public float m_ShootInterval = 0.3f;
		public float m_BulletSpeed = 150.0f;
		public string m_BulletPoolName;
		public float m_UnlinkDist = 20.0f;

		/// <summary>
		/// A start of -1 means the first shot needs RunningTime above m_ShootInterval - 1, which is
		/// -0.7 with the default interval.
		/// </summary>
		private float m_LastShootTime = -1.0f;
		private Transform m_Tr;
		private PrefabPool m_BulletPool;

		void Start()
		{
			m_Tr = transform;

			Dbg.Assert(!string.IsNullOrEmpty(m_BulletPoolName), "GunCore.Start: BulletPool is null");
		}

		void FixedUpdate()
		{
			if(!m_IsLinked)
				return;

			if(InputCtrl.GetBool(InputCtrl.ACT_UNLINK))
			{
				ReqUnlink();
				return;
			}

			Transform playerTr = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerTr;
			float distance = (playerTr.position - m_Tr.position).magnitude;
			if(distance > m_UnlinkDist)
			{
				ReqUnlink();
				return;
			}
			
			if(InputCtrl.GetBool(InputCtrl.ACT_LINKEFFECT1))
			{
				// shoot
				if(_MeetShootInterval())
				{
					// check whether this action is permitted
					ReqGunCoreShootBullet evt = ReqGunCoreShootBullet.Acquire();
					// The permission flag is read after FireEvent and before Release, because a
					// released pooled event can be reused.
					GlobalEventSet.Instance.FireEvent(evt);
					bool isPermitted = evt.m_AllowGunCoreShoot;
					evt.Release();
					if(!isPermitted)
					{
						Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.Switch_Err);
						return;
					}

					// The cooldown starts only for permitted shots. A denied attempt plays the
					// error sound and does not reset the timer.
					m_LastShootTime = TimeMgr.RunningTime;
					
					// get aim point
					Vector3 targetPt;
					LvUtil.GetRayTarget(out targetPt);
					
					// create bullet
					PrefabPool pool = _GetPool();
					GameObject bulletGo = pool.Spawn();
					Bullet bullet = bulletGo.GetComponent<Bullet>();
					Dbg.Assert(bullet != null, "GunCore.FixedUpdate: failed to get Bullet component on {0}", bulletGo.name);

					// Direction runs from the core, not the camera, to the ray target, so bullets
					// leave the core.
					Vector3 dir = (targetPt - m_Tr.position).normalized;

					bullet.Prepare(dir * m_BulletSpeed, m_Tr, pool, Singleton<ConfigData>.Instance.CanShootLinkLayerMask);
				}
			}
		}
		
		public override bool IsLinked()
		{
			return m_IsLinked;
		}
		
		public override void ReqLink()
		{
			m_IsLinked = true;
			NonBehaviourSingleton<PlayerCtrl>.Instance.NotifyLink();
			
			Dbg.Log("GunCore.ReqLink");
		}
		
		public override void ReqUnlink()
		{
			if(! m_IsLinked)
				return;
			
			m_IsLinked = false;
			NonBehaviourSingleton<PlayerCtrl>.Instance.NotifyUnlink();
			
			Dbg.Log("GunCore.ReqUnlink");
		}

		private PrefabPool _GetPool()
		{
			if(m_BulletPool == null)
			{
				// The pool is looked up by name on first use and cached in the field for later
				// shots.
				m_BulletPool = NonBehaviourSingleton<PoolMgr>.Instance.Get(m_BulletPoolName) as PrefabPool;
				
				Dbg.Assert(m_BulletPool != null, "GunCore._GetPool: failed to get pool: {0}", m_BulletPoolName);
			}
			
			return m_BulletPool;
		}

		private bool _MeetShootInterval()
		{
			float delta = TimeMgr.RunningTime - m_LastShootTime;
			
			// The comparison is strict: with a 0.3 interval, a shot exactly 0.3 seconds after the
			// last one is refused.
			return delta > m_ShootInterval;
		}
	}
}
