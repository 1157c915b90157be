/*
 * Pooled event argument with no payload. Acquire spawns from the static pool named SNAME, Release
 * despawns into it, and AutoRelease reports true.
 */
using UnityEngine;
using OBDEZA;

public class EvtBeforeSave : EvtArg {
	#region meta
	public const string SNAME = "EvtBeforeSave";
	/// <summary>
	/// Each event class takes the next value of the inherited counter sg_guid when its statics
	/// initialize, so ids follow that order.
	/// </summary>
	public static readonly int sm_guid = ++sg_guid;
	#endregion
	
	#region object pool
	private static ObjectPool<EvtBeforeSave> s_pool = new ObjectPool<EvtBeforeSave>(SNAME);
	#endregion
	
	#region variables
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
	public static EvtBeforeSave Acquire()
	{
		return s_pool.Spawn();
	}
	
	public override void Release()
	{
		s_pool.Despawn(this);
	}
	#endregion
}
