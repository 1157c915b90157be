/*
 * While linked, holds the player without gravity on the line from this core and lets W and S move
 * the player toward or away from it within m_MinDist and m_MaxDist. The right mouse button
 * unlinks, which restores gravity.
 */
using UnityEngine;

namespace OBDEZA
{
	public class IntroCore : BaseGCore
	{
		public bool m_IsLinked;
		public float m_MinDist = 6.0f;
		public float m_MaxDist = 100.0f;

		private Transform m_Tr;

		void Start()
		{
			m_Tr = transform;
		}

		void FixedUpdate()
		{
			if(!m_IsLinked)
				return;

			if(Input.GetMouseButton(1)) // RMB
			{
				ReqUnlink();
				return ;
			}
			
			ConfigData cfg = Singleton<ConfigData>.Instance;
			Rigidbody playerRb = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerRb;

			Vector3 playerPos = playerRb.position;
			Vector3 selfPos = m_Tr.position;
			// distDir points from the core to the player. Positions are rebuilt along it, so only
			// the distance changes, not the direction.
			Vector3 distDir = (playerPos - selfPos).normalized;
			
			float playerSpd = cfg.PlayerSpd;

			float dist = (selfPos - playerPos).magnitude;
			if(Input.GetKey(KeyCode.W) && dist > m_MinDist) // towards
			{
				// Example: dist 10, speed 5 and step 0.02 give a next distance of 9.9. The Max
				// keeps the player from passing m_MinDist.
				float nextDist = Mathf.Max(m_MinDist, dist - playerSpd * Time.fixedDeltaTime);
				playerRb.position = selfPos + distDir * nextDist;
			}
			else if(Input.GetKey(KeyCode.S) && dist < m_MaxDist) // backwards
			{
				float nextDist = Mathf.Min(m_MaxDist, dist + playerSpd * Time.fixedDeltaTime);
				playerRb.position = selfPos + distDir * nextDist;
			}

			// Velocity is zeroed every step so that the gravity-free player does not drift between
			// input-driven moves.
			playerRb.velocity = Vector3.zero;
			playerRb.angularVelocity = Vector3.zero;
		}
		
		public override bool IsLinked()
		{
			return m_IsLinked;
		}
		
		public override void ReqLink()
		{
			m_IsLinked = true;
			
			Rigidbody rb = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerRb;
			rb.useGravity = false;
			
			NonBehaviourSingleton<PlayerCtrl>.Instance.NotifyLink();
			
			Dbg.Log("IntroCore.ReqLink: islinked");
		}
		
		public override void ReqUnlink()
		{
			if(! m_IsLinked)
				return;

			m_IsLinked = false;
			
			Rigidbody rb = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerRb;
			rb.useGravity = true;
			
			NonBehaviourSingleton<PlayerCtrl>.Instance.NotifyUnlink();

			Dbg.Log("IntroCore.ReqUnlink");
		}
	}
}
