/*
 * Base for linkable cores: link state, link and unlink requests, and a distance test against the
 * player, with no-op link methods for subclasses to override.
 */
using UnityEngine;

namespace OBDEZA
{
	public class BaseGCore : MonoBehaviour
	{
		public float m_MaxConnDist = 30.0f;
		
		public virtual bool IsLinked()
		{
			return false;
		}
		
		public virtual bool CanLink()
		{
			Transform playerTr = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerTr;
			Transform selfTr = transform;

			float distSqr = (playerTr.position - selfTr.position).sqrMagnitude;
			// The squared comparison avoids a square root and is strict, so a player exactly at
			// m_MaxConnDist cannot link.
			return distSqr < (m_MaxConnDist * m_MaxConnDist);
		}

		public virtual void ReqLink()
		{
		}
		
		public virtual void ReqUnlink()
		{
		}
		
		public virtual void OnDeath()
		{
			ReqUnlink();
		}
	}
}
