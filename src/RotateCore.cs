/*
 * While linked, holds the player without gravity at an adjustable distance from this core. While
 * airborne, the player orbits the core around an axis fixed when the link is made. ReqLink
 * computes that axis from the player's facing and stores it in the core's local space. FixedUpdate
 * applies W/S distance changes first, then the rotation, then zeroes velocity.
 */
using UnityEngine;
using OBDEZA;

public class RotateCore : BaseGCore
{
	public bool m_IsLinked;
	public float m_MinDist = 6.0f;
	public float m_MaxDist = 25.0f;
	public float m_RotateSpd = 45.0f;
	
	private Transform m_Tr;
	/// <summary>
	/// Stored in local space, so the orbit plane turns along with the core.
	/// </summary>
	private Vector3 m_RotateAxis;
	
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
		Vector3 distDir = (playerPos - selfPos).normalized;
		
		float playerSpd = cfg.PlayerSpd;
		
		float dist = (selfPos - playerPos).magnitude;
		// W and S move the player along the line to the core, clamped to the range m_MinDist to
		// m_MaxDist.
		if(Input.GetKey(KeyCode.W) && dist > m_MinDist) // towards
		{
			float nextDist = Mathf.Max(m_MinDist, dist - playerSpd * Time.fixedDeltaTime);
			playerRb.position = selfPos + distDir * nextDist;
		}
		else if(Input.GetKey(KeyCode.S) && dist < m_MaxDist) // backwards
		{
			float nextDist = Mathf.Min(m_MaxDist, dist + playerSpd * Time.fixedDeltaTime);
			playerRb.position = selfPos + distDir * nextDist;
		}

		// airborne cannot use input to rotate
		bool isGrounded = ctrl.IsGrounded;
		// The orbit runs only while the player is not grounded. On the ground, only the W and S
		// distance moves apply.
		if(! isGrounded)
		{
			Vector3 playerPos2 = playerRb.position;
			
			// rotate
			Vector3 playerLocalPos = m_Tr.InverseTransformPoint(playerPos2);
			// Degrees per step. With a speed of 45 and a 0.02 step, the player turns 0.9 degrees
			// around the core each physics step.
			Quaternion rotation = Quaternion.AngleAxis(m_RotateSpd * Time.fixedDeltaTime, m_RotateAxis);
			// Rotating the local position keeps the distance to the core while moving the player
			// around the axis.
			Vector3 playerLocalPosNext = (rotation * playerLocalPos);
			Vector3 playerPosNext = m_Tr.TransformPoint(playerLocalPosNext);
			
			playerRb.position = playerPosNext;
		}

		playerRb.velocity = Vector3.zero;
		playerRb.angularVelocity = Vector3.zero;
	}
	
	void OnDrawGizmos()
	{
		if(m_IsLinked)
		{
			Vector3 dir = m_Tr.TransformDirection(m_RotateAxis);
			// draw rotate axis
			Gizmos.DrawRay(m_Tr.position, dir * 10.0f );
		}
	}
	
	public override bool IsLinked()
	{
		return m_IsLinked;
	}
	
	public override bool CanLink()
	{
		PlayerCtrl ctrl = NonBehaviourSingleton<PlayerCtrl>.Instance;
		Rigidbody playerRb = ctrl.PlayerRb;

		Vector3 playerPos = playerRb.position;
		Vector3 selfPos = m_Tr.position;
		float distSqr = (selfPos - playerPos).sqrMagnitude;
		
		// Uses m_MaxDist inclusively, not the base m_MaxConnDist, so linking range matches the
		// farthest allowed distance.
		return distSqr <= m_MaxDist * m_MaxDist;
	}

	public override void ReqLink()
	{
		m_IsLinked = true;
		
		PlayerCtrl ctrl = NonBehaviourSingleton<PlayerCtrl>.Instance;

		Rigidbody playerRb = ctrl.PlayerRb;
		playerRb.useGravity = false;
		Transform playerTr = ctrl.PlayerTr;
		Vector3 playerForwardDir = playerTr.forward;
		Vector3 distDir = (m_Tr.position - playerRb.position).normalized;
		// The cross product is perpendicular to both the player's forward direction and the
		// direction to the core, so the orbit plane contains both. If the player faces straight at
		// the core, the product is zero.
		Vector3 rotateAxis = Vector3.Cross(playerForwardDir, distDir);
		
		// rotate axis must be a local direction
		m_RotateAxis = m_Tr.InverseTransformDirection(rotateAxis);

		ctrl.NotifyLink();
		
		Dbg.Log("RotateCore.ReqLink: islinked");
	}
	
	public override void ReqUnlink()
	{
		if(! m_IsLinked)
			return;

		m_IsLinked = false;

		Rigidbody playerRb = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerRb;
		playerRb.useGravity = true;
		
		NonBehaviourSingleton<PlayerCtrl>.Instance.NotifyUnlink();

		Dbg.Log("RotateCore.ReqUnlink");
	}
}
