/*
 * Pooled event argument that carries no data. Acquire takes an instance from a static pool keyed
 * by SNAME, and Release returns it there. AutoRelease is true.
 */
using UnityEngine;
using OBDEZA;

public class EvtAfterSave : EvtArg {
	#region meta
	public const string SNAME = "EvtAfterSave";
	/// <summary>
	/// The id comes from pre-incrementing the inherited static counter sg_guid, so its value
	/// depends on static initialization order.
	/// </summary>
	public static readonly int sm_guid = ++sg_guid;
	#endregion
	
	#region object pool
	private static ObjectPool<EvtAfterSave> s_pool = new ObjectPool<EvtAfterSave>(SNAME);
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
	public static EvtAfterSave Acquire()
	{
		return s_pool.Spawn();
	}
	
	public override void Release()
	{
		s_pool.Despawn(this);
	}
	#endregion
}
