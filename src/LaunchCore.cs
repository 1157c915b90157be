/*
 * While linked, carries the player rigidbody along with this core's rigidbody, and on unlink
 * either throws the player along the camera's forward direction or just restores gravity. ReqLink
 * disables player gravity and zeroes its velocity. FixedUpdate watches input and distance, and
 * before each ReqUnlink call it sets m_DoLaunch, which decides whether ReqUnlink applies an
 * impulse.
 */
using UnityEngine;
using OBDEZA;

public class LaunchCore : BaseGCore
{
	/// <summary>
	/// A NaN x marks "no previous position", so the first linked step records a position without
	/// moving the player.
	/// </summary>
	private static readonly Vector3 INV_PREVPOS = new Vector3(float.NaN, 0, 0);

	public bool m_IsLinked;
	public float m_MinDist = 4.0f;
	public float m_MaxDist = 30.0f;
	public float m_MaxForce = 50.0f;
	public float m_MinForce = 8.0f;

	private Transform m_Tr;
	private Rigidbody m_Rb;
	private bool m_DoLaunch = true;
	private Vector3 m_PrevPos = INV_PREVPOS;

	void Start()
	{
		m_Tr = transform;
		m_Rb = rigidbody;
	}

	void FixedUpdate()
	{
		if(!m_IsLinked)
			return;
		
		if(InputCtrl.GetBool(InputCtrl.ACT_UNLINK))
		{
			m_DoLaunch = true;
			ReqUnlink();
			return;
		}
		else if(InputCtrl.GetBool(InputCtrl.ACT_LINKEFFECT2))
		{
			m_DoLaunch = false;
			ReqUnlink();
			return;
		}

		PlayerCtrl ctrl = NonBehaviourSingleton<PlayerCtrl>.Instance;

		Rigidbody playerRb = ctrl.PlayerRb;
		float distance = (playerRb.position - m_Rb.position).magnitude;
		// m_MaxConnDist comes from BaseGCore. Past it the link drops without a launch.
		if(distance > m_MaxConnDist)
		{
			m_DoLaunch = false;
			ReqUnlink();
			return;
		}
		
		// follow the rigidbody
		if(!float.IsNaN(m_PrevPos.x))
		{
			// The core's movement since the last step is applied to the player, so the player
			// rides along rigidly.
			Vector3 deltaMove = (m_Rb.position - m_PrevPos);
			playerRb.MovePosition(playerRb.position + deltaMove);
		}

		m_PrevPos = m_Rb.position;
	}

	public bool DoLaunch
	{
		get
		{
			return m_DoLaunch;
		}
		set
		{
			m_DoLaunch = value;
		}
	}
	
	public override bool IsLinked()
	{
		return m_IsLinked;
	}
	
	public override void ReqLink()
	{
		m_IsLinked = true;
		// Clearing the stored position stops the first step after relinking from applying a stale,
		// possibly large delta.
		m_PrevPos = INV_PREVPOS;
		
		PlayerCtrl ctrl = NonBehaviourSingleton<PlayerCtrl>.Instance;

		Rigidbody playerRb = ctrl.PlayerRb;
		playerRb.useGravity = false;
		playerRb.velocity = Vector3.zero;
		playerRb.angularVelocity = Vector3.zero;

		ctrl.NotifyLink();
	}
	
	public override void ReqUnlink()
	{
		if(! m_IsLinked)
			return;

		m_IsLinked = false;

		Rigidbody playerRb = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerRb;
		playerRb.useGravity = true;

		if(m_DoLaunch)
		{
			// compute launch force
			float distance = (m_Tr.position - playerRb.position).magnitude;
			// Closer means stronger. At distance 4 or less the ratio is 0 and the force is 50. At
			// 17 the ratio is 0.5, giving a force of 29. At 30 or more the force is clamped to 8.
			float distRatio = Mathf.InverseLerp(m_MinDist, m_MaxDist, distance);
			float force = Mathf.Lerp(m_MaxForce, m_MinForce, distRatio);
		
			// get player forward direction
			Transform camTr = NonBehaviourSingleton<PlayerCtrl>.Instance.CamTr;
			Vector3 playerForwardDir = camTr.forward;
			
			// launch the player
			playerRb.AddForce(playerForwardDir * force, ForceMode.Impulse);
		}

		NonBehaviourSingleton<PlayerCtrl>.Instance.NotifyUnlink();
		// m_DoLaunch resets to true, so an unlink not driven by FixedUpdate launches by default.
		m_DoLaunch = true;
	}
}
