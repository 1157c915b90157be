/*
 * Holds link lines from this rigidbody to each body in m_LinkedLst and keeps their endpoints on
 * both bodies every physics step. The player can link to it only through ReqLink, because CanLink
 * always returns false. Link and unlink only set the flag and notify PlayerCtrl.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OBDEZA
{
	public class SpringCore : BaseGCore
	{
		private const float MIN_ANGULAR_VELOCITY = 0.01f;

		public Material m_LinkMaterial;

		/// <summary>
		/// Private, unlike the other cores, so its link state is changed only through ReqLink and
		/// ReqUnlink.
		/// </summary>
		private bool m_IsLinked;
		
		public List< Rigidbody > m_LinkedLst = new List< Rigidbody >();
		
		public float m_StartWidth = 0.3f;
		public float m_EndWidth = 0.3f;
		public Color m_StartColor = Color.white;
		public Color m_EndColor = Color.white;

		
		private Transform m_Tr;
		private Rigidbody m_Rb;
		private List< LinkData > m_LinkDataLst = new List< LinkData >();
		
		void Start()
		{
			m_Tr = transform;
			m_Rb = rigidbody;
			
			Dbg.Assert(m_Rb != null, "SpringCore.Start: failed to get rigidbody");
			
			// link rigidbodies
			foreach(Rigidbody tmpRb in m_LinkedLst)
			{
				// Each listed body gets its line once here. Bodies added later need their own
				// AddLink call.
				AddLink(tmpRb);
			}
		}
		
		void FixedUpdate()
		{
			_UpdateLinkData();
			
			if(!m_IsLinked)
				return ;
		}

		/// <summary>
		/// This override ignores distance and reports that the core can never be linked.
		/// </summary>
		public override bool CanLink()
		{
			return false;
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
			
			Dbg.Log("SpringCore.ReqLink: islinked");
		}
		
		public override void ReqUnlink()
		{
			if(! m_IsLinked)
				return;
			
			m_IsLinked = false;

			NonBehaviourSingleton<PlayerCtrl>.Instance.NotifyUnlink();
			
			Dbg.Log("SpringCore.ReqUnlink");
		}
		
		#region public func
		public void AddLink( Rigidbody rb )
		{
			GameObject OwnerGo = rb.gameObject;
			LinkData data = new LinkData();
			data.rigid = rb;
			
			// The LineRenderer goes directly on the linked body's own GameObject, not on a new
			// child object as RotateDriveCore does.
			LineRenderer lnk = data.lnk = OwnerGo.AddComponent<LineRenderer>();
			lnk.sharedMaterial = m_LinkMaterial;
			lnk.SetWidth( m_StartWidth, m_EndWidth );
			lnk.SetColors( m_StartColor, m_EndColor );
			lnk.SetVertexCount( 2 );
			lnk.useWorldSpace = true;
			
			Joint joint = rb.GetComponent< Joint >();
			// The link is kept even when the body's Joint is missing or connects elsewhere; only a
			// warning is logged.
			if( joint == null || joint.connectedBody != m_Rb )
			{
				Dbg.LogWarn("SpringCore.AddLink: {0} seems not connected to SpringCore {1}" , rb.name, m_Rb.name ) ;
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

				// Endpoints are refreshed every physics step in world space, so each line stays
				// stretched between the core and its body.
				Vector3 pos = rb.position;
				lnk.SetPosition( 0, mainPos );
				lnk.SetPosition( 1, pos );
			}
		}
		
		public class LinkData
		{
			public Rigidbody rigid = null;
			public LineRenderer lnk = null;
			public ConfigurableJoint joint = null;
		}
	}
}
