/*
 * Logs Unity physics contact and trigger callbacks on this object through Dbg.Log, giving the
 * object's name and the other collider's name. Each kind of callback is switched on or off by its
 * own public flag.
 */
using UnityEngine;

namespace OBDEZA
{
	public class CollisionDetect : MonoBehaviour
	{
		#region Methods

		void OnCollisionEnter( Collision c )
		{
			if( m_CollisionEnter )
				Dbg.Log( "{0}: CollisionDetect.CollisionEnter: collider:{1}", name, c.collider.name );
		}

		void OnCollisionStay( Collision c )
		{
			if( m_CollisionStay )
				Dbg.Log( "{0}: CollisionDetect.CollisionStay: collider:{1}", name, c.collider.name );
		}

		void OnCollisionExit( Collision c )
		{
			if( m_CollisionExit )
				Dbg.Log( "{0}: CollisionDetect.CollisionExit: collider:{1}", name, c.collider.name );
		}

		void OnTriggerEnter( Collider c )
		{
			if( m_TriggerEnter )
				Dbg.Log( "{0}: CollisionDetect.TriggerEnter: collider:{1}", name, c.name );
		}

		void OnTriggerStay( Collider c )
		{
			if( m_TriggerStay )
				Dbg.Log( "{0}: CollisionDetect.TriggerStay: collider:{1}", name, c.name );
		}

		void OnTriggerExit( Collider c )
		{
			if( m_TriggerExit )
				Dbg.Log( "{0}: CollisionDetect.TriggerExit: collider:{1}", name, c.name );
		}

		#endregion

		#region Members

		/// <summary>
		/// Unity calls the Stay callbacks on every physics step while contact lasts, so these flags
		/// default to off to keep the log readable.
		/// </summary>
		public bool m_CollisionEnter = true;
		public bool m_CollisionStay = false;
		public bool m_CollisionExit = true;

		public bool m_TriggerEnter = true;
		public bool m_TriggerStay = false;
		public bool m_TriggerExit = true;
		
		#endregion
	}
}
