/*
 * Pooled event argument that tells listeners why the player died. Acquire spawns an instance from
 * the static pool and stores the reason, and Release returns the instance to the pool.
 */
using UnityEngine;
using OBDEZA;

/// <summary>
/// 玩家死亡事件
/// </summary>
public class EvtPlayerDeath : EvtArg
{
	/// <summary>
	/// 死亡原因
	/// </summary>
	public enum Reason
	{
		/// <summary>
		/// INVALID sits below the real reasons, and END follows them. With HP = 0 and Energy = 1,
		/// END equals 2, the number of real reasons.
		/// </summary>
		INVALID = -1,
		/// <summary>
		/// HP消耗完
		/// </summary>
		HP = 0,
		/// <summary>
		/// Energy消耗完
		/// </summary>
		Energy,

		END,
	}
	
	#region meta
	public const string SNAME = "EvtPlayerDeath";
	public static readonly int sm_guid = ++sg_guid;
	#endregion
	
	#region object pool
	private static ObjectPool<EvtPlayerDeath> s_pool = new ObjectPool<EvtPlayerDeath>(SNAME);
	#endregion
	
	#region variables
	/// <summary>
	/// 死亡原因
	/// </summary>
	public Reason m_Reason;
	#endregion
	
	#region property
	public override string Name
	{
		get
		{
			return SNAME;
		}
	}

	public override int GID
	{
		get
		{
			return sm_guid;
		}
	}
	
	public override bool AutoRelease
	{
		get
		{
			return true;
		}
	}
	#endregion
	
	#region public
	/// <summary>
	/// Pooled instances keep whatever m_Reason they held when they were released, so Acquire must
	/// always overwrite it before returning.
	/// </summary>
	public static EvtPlayerDeath Acquire(EvtPlayerDeath.Reason eReason)
	{
		EvtPlayerDeath evt = s_pool.Spawn();

		evt.m_Reason = eReason;
		
		return evt;
	}
	
	public override void Release()
	{
		s_pool.Despawn(this);
	}
	#endregion
}
