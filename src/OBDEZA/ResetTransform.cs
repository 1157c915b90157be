/*
 * On a checkpoint reset, moves this object to the stored XformData. When m_ResetRB is set, it also
 * restores the Rigidbody's kinematic flag captured in Start and zeroes the body's velocities if it
 * is not kinematic.
 */
using UnityEngine;

namespace OBDEZA
{	
	public class ResetTransform : Resetable
	{

        public bool m_ResetRB;

		public XformData m_XformData;   // where to go
		private bool m_bIsKinematics;		

		void Start()
		{
            base.Start();

            if (m_ResetRB)
            {
                Rigidbody rb = rigidbody;
                if (rb != null)
                {
                    // Captured once at Start, so a kinematic change made later, for example by
                    // SR_Rigidbody, is undone on every reset.
                    m_bIsKinematics = rb.isKinematic;
                }
            }
		}

		public override void Handle(int checkPointId)
		{
            base.Handle(checkPointId);

            m_XformData.Apply(transform);		// warp to origin 

            if (m_ResetRB)
            {
                Rigidbody rb = rigidbody;
                if (rb != null)
                {
                    rb.isKinematic = m_bIsKinematics;
                    if (!rb.isKinematic)
                    {
                        // Only non-kinematic bodies get zeroed velocities, so the body does not
                        // keep its old momentum after the warp.
                        rb.velocity = rb.angularVelocity = Vector3.zero;		// reset all the physical
                    }
                }
            }
		}

	}
}
