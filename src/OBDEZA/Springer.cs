/*
 * Trigger pad that plays a sound when another rigidbody enters and scales a rigidbody's velocity
 * by m_SpeedBoost when it leaves the trigger.
 */
using UnityEngine;

namespace OBDEZA
{
	[RequireComponent(typeof(Collider))]
	public class Springer : MonoBehaviour
	{
		private Collider m_Col;
		private Transform m_Tr;
		public float m_SpeedBoost = 1.1f;
		
		// Use this for initialization
		void Start () {
			m_Col = collider;
			m_Tr = transform;
		}
		
		void OnTriggerEnter(Collider c)
		{
			// Colliders this object belongs to, and colliders without a rigidbody, make no sound.
			if (m_Tr.IsChildOf(c.transform) || c.attachedRigidbody == null)
				return;
			Dbg.Log("Springer.OnTriggerEnter: {0}", c.name);
			
			Singleton<AudioCtrl>.Instance.PlayOneShotFollow(Constants.Audios.Springer, m_Tr);
		}

		private void OnTriggerExit(Collider c)
		{
			Rigidbody rb = c.attachedRigidbody;
			if (rb != null)
			{
				// With a boost of 1.1, a body leaving at 10 m/s exits at 11 m/s.
				rb.velocity *= m_SpeedBoost;
			}
		}
	}
}
