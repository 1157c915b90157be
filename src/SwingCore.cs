/*
 * Swings the player like a pendulum on a rope anchored at this core. The rope length is taken when
 * linking and only shortens afterwards. While airborne, gravity is reduced to its part along the
 * swing path, velocity is redirected onto that path, and W/S add impulses along or against the
 * motion. On the ground the player is stopped and can jump. Every step the distance constraint
 * pulls the player back to the rope length.
 */
using UnityEngine;
using OBDEZA;

public class SwingCore : BaseGCore
{
	public bool m_IsLinked;
	public float m_ForceMul = 5.0f;
	
	private Transform m_Tr;
	/// <summary>
	/// Rope length, set by ReqLink and reduced whenever the player comes closer.
	/// </summary>
	private float m_Dist;
	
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
		
		PlayerCtrl ctrl = NonBehaviourSingleton<PlayerCtrl>.Instance;
		ConfigData cfg = Singleton<ConfigData>.Instance;
		Rigidbody playerRb = ctrl.PlayerRb;
		
		Vector3 playerPos = playerRb.position;
		Vector3 selfPos = m_Tr.position;
		
		Vector3 toPlayer = playerPos - selfPos;
		float dist = toPlayer.magnitude;
		
		
		Vector3 distDir = (selfPos - playerPos).normalized;
		
		bool isGrounded = ctrl.IsGrounded;
		if(! isGrounded)
		{
			// divide obtained force into two components
			Vector3 gForce = playerRb.mass * Physics.gravity;
			Vector3 paraGravity;
			// Above the anchor the rope is slack, so full gravity applies and velocity is left as
			// it is.
			if(playerPos.y > selfPos.y)
			{
				paraGravity = gForce;
			}
			else
			{
				// This removes the gravity part along the rope. Directly below the anchor, distDir
				// is up, vertCmp equals the full weight, and paraGravity becomes zero.
				float vertCmp = - Vector3.Dot(gForce, distDir);
				Vector3 vertForce = vertCmp * distDir;
				paraGravity = gForce + vertForce;
				
				// Speed is kept, but direction is snapped to the swing path, choosing the sign
				// closest to the current motion.
				if(Vector3.Dot(paraGravity, playerRb.velocity) > 0.0f)
				{
					playerRb.velocity = paraGravity.normalized * playerRb.velocity.magnitude;
				}
				else
				{
					playerRb.velocity = (- paraGravity.normalized) * playerRb.velocity.magnitude;
				}
			}
			playerRb.AddForce(paraGravity, ForceMode.Force);
			
			if(Input.GetKeyDown(KeyCode.W)) // towards
			{
				// GetKeyDown gives one impulse per press, along the current velocity for W and
				// against it for S.
				playerRb.AddForce(playerRb.velocity.normalized * m_ForceMul, ForceMode.Impulse);
				Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.Swing_F);
			}
			else if(Input.GetKeyDown(KeyCode.S)) // backwards
			{
				playerRb.AddForce( (- playerRb.velocity.normalized) * m_ForceMul, ForceMode.Impulse);
				Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.Swing_B);
			}
		}
		else // isGrounded
		{
			// Grounded players are held still, with no swing or drift, unless Space applies an
			// upward jump impulse.
			playerRb.velocity = playerRb.angularVelocity = Vector3.zero;
			
			// try jumping
			if(Input.GetKey(KeyCode.Space))
			{
				playerRb.AddForce(0, cfg.JumpForce, 0, ForceMode.Impulse);
			}
		}
		
		// Example: with a length of 10, a player at 8 shortens the rope to 8. A player at 10.3 is
		// placed back at 10 on the same line.
		if( dist < m_Dist )
		{
			m_Dist = dist ;
		}
		else
		{
			// constraint the distance
			Vector3 nextPos = selfPos - distDir * m_Dist;
			playerRb.position = nextPos;
		}
	}
	
	public override bool IsLinked()
	{
		return m_IsLinked;
	}
	
	public override void ReqLink()
	{
		m_IsLinked = true;
		
		PlayerCtrl ctrl = NonBehaviourSingleton<PlayerCtrl>.Instance;

		Rigidbody playerRb = ctrl.PlayerRb;
		playerRb.useGravity = false;
		
		Vector3 playerPos = playerRb.position;
		Vector3 selfPos = m_Tr.position;
		// The rope length is the distance at the moment of linking.
		m_Dist = (playerPos - selfPos).magnitude;
		
		ctrl.NotifyLink();
		
		Dbg.Log("SwingCore.ReqLink: islinked");
	}
	
	public override void ReqUnlink()
	{
		if(! m_IsLinked)
			return;

		m_IsLinked = false;

		Rigidbody playerRb = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerRb;
		playerRb.useGravity = true;

		NonBehaviourSingleton<PlayerCtrl>.Instance.NotifyUnlink();

		Dbg.Log("SwingCore.ReqUnlink");
	}
}
