/*
 * Rigidbody core spun by torque while linked, with line renderers drawn from it to each attached
 * rigidbody. Start caps the angular speed and creates a link line for every body in m_LinkedLst.
 * Each physics step updates the lines and plays a sound while spinning, whether or not linked.
 * Only while linked do the effect inputs apply torque in either direction around
 * m_LocalRotateAxis.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OBDEZA
{
	public class RotateDriveCore : BaseGCore
	{
		/// <summary>
		/// Angular speed, in radians per second, above which the spin sound is played.
		/// </summary>
		private const float MIN_ANGULAR_VELOCITY = 0.01f;

		public bool m_IsLinked;
		public float m_TorquePower = 10.0f;
		public float m_MaxAngularSpd = 2.0f;
		public Vector3 m_LocalRotateAxis = Vector3.forward;
		public bool m_DrawLink = true;
		
		public float m_StartWidth = 0.3f;
		public float m_EndWidth = 0.3f;
		public Color m_StartColor = Color.white;
		public Color m_EndColor = Color.white;
		public Material m_LinkMaterial;
		
		/// <summary>
		/// Bodies listed here are turned into links once in Start. Entries added later need an
		/// AddLink call.
		/// </summary>
		public List< Rigidbody > m_LinkedLst = new List< Rigidbody >();
		
		private Transform m_Tr;
		private Rigidbody m_Rb;
		private List< LinkData > m_LinkDataLst = new List< LinkData >();

		void Start()
		{
			m_Tr = transform;
			m_Rb = rigidbody;

			Dbg.Assert(m_Rb != null, "RotateDriveCore.Start: failed to get rigidbody");
			
			// Setting maxAngularVelocity caps how fast repeated torque can spin the body.
			m_Rb.maxAngularVelocity = m_MaxAngularSpd;
			
			// link rigidbodies
			foreach(Rigidbody tmpRb in m_LinkedLst)
			{
				AddLink(tmpRb);
			}
		}
		
		void FixedUpdate()
		{
			// Lines are refreshed before the link check, so they follow the bodies even when the
			// core is not linked.
			_UpdateLinkData();
			
			DbgWatcher.AddEntry("curTorque:", m_Rb.angularVelocity.ToString("F2"));
			
			// play sfx when it is spinning
			if(m_Rb.angularVelocity.magnitude > MIN_ANGULAR_VELOCITY)
			{
				// PlayOneShotFollow runs on every physics step while the core is spinning above
				// the threshold.
				Singleton<AudioCtrl>.Instance.PlayOneShotFollow(Constants.Audios.RotateDrive, m_Tr);
			}
			
			if(!m_IsLinked)
				return ;
			
			if(InputCtrl.GetBool(InputCtrl.ACT_UNLINK))
			{
				ReqUnlink();
				return;
			}

			if(InputCtrl.GetBool(InputCtrl.ACT_LINKEFFECT1))
			{
				// Torque is scaled by the step length. With power 10 and a 0.02 step, 0.2 is
				// applied around the local axis, because AddRelativeTorque works in the body's own
				// space.
				Vector3 torque = m_LocalRotateAxis * m_TorquePower * Time.fixedDeltaTime;
				m_Rb.AddRelativeTorque(torque);
				
				DbgWatcher.AddEntry("RotateDriveTorque:", torque.ToString());
			}
			else if(InputCtrl.GetBool(InputCtrl.ACT_LINKEFFECT2))
			{
				// The same magnitude is applied around the negated axis, spinning the body the
				// other way.
				Vector3 torque = (-m_LocalRotateAxis) * m_TorquePower * Time.fixedDeltaTime ;
				m_Rb.AddRelativeTorque(torque);
				
				DbgWatcher.AddEntry("RotateDriveTorque:", torque.ToString());
			}
		}

		public bool AllowDrawLink
		{
			get
			{
				return m_DrawLink;
			}
			set
			{
				m_DrawLink = value;
			}
		}
		
		public override bool IsLinked()
		{
			return m_IsLinked;
		}
		
		public override void ReqLink()
		{
			m_IsLinked = true;
		
			// notify player
			PlayerCtrl ctrl = NonBehaviourSingleton<PlayerCtrl>.Instance;
			ctrl.NotifyLink();
			
			Dbg.Log("RotateDriveCore.ReqLink: islinked");
		}
		
		public override void ReqUnlink()
		{
			if(! m_IsLinked)
				return;
			
			m_IsLinked = false;

			NonBehaviourSingleton<PlayerCtrl>.Instance.NotifyUnlink();
			
			Dbg.Log("RotateDriveCore.ReqUnlink");
		}
		
		#region public func
		/// <summary>
		/// Creates a child GameObject under the linked body to hold its LineRenderer, configured
		/// from this core's width, color and material fields. A missing or mismatched Joint only
		/// logs a warning; the link is added anyway.
		/// </summary>
		public void AddLink( Rigidbody rb )
		{
			GameObject OwnerGo = rb.gameObject;
			LinkData data = new LinkData();
			data.rigid = rb;
			
			GameObject linkGo = new GameObject("LnkGO");
			Misc.AddChild(OwnerGo, linkGo, false);
			LineRenderer lnk = data.lnk = linkGo.AddComponent<LineRenderer>();
			lnk.sharedMaterial = m_LinkMaterial;
			lnk.SetWidth( m_StartWidth, m_EndWidth );
			lnk.SetColors( m_StartColor, m_EndColor );
			lnk.SetVertexCount( 2 );
			lnk.useWorldSpace = true;
			
			Joint joint = rb.GetComponent< Joint >();
			if( joint == null || joint.connectedBody != m_Rb )
			{
				Dbg.LogWarn("RotateDriveCore.AddLink: {0} seems not connected to RotateDriveCore {1}" , rb.name, m_Rb.name ) ;
			}
			
			m_LinkDataLst.Add( data );
		}
		#endregion
		
		private void _UpdateLinkData()
		{
			Vector3 mainPos = m_Rb.position;
			
			foreach( LinkData data in m_LinkDataLst )
			{
				Rigidbody rb = data.rigid;
				LineRenderer lnk = data.lnk ;
				
				// enabled is set every step, so toggling AllowDrawLink takes effect on the next
				// physics step.
				lnk.enabled = m_DrawLink;
				
				if( m_DrawLink )
				{
					Vector3 pos = rb.position;
					lnk.SetPosition( 0, mainPos );
					lnk.SetPosition( 1, pos );
				}
			}
		}
		
		/// <summary>
		/// Pairs a linked rigidbody with the line renderer drawn to it.
		/// </summary>
		public class LinkData
		{
			public Rigidbody rigid = null;
			public LineRenderer lnk = null;
			public ConfigurableJoint joint = null;
		}
	}
}
