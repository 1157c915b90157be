/*
 * Defines two pooled event arguments, each taking a distinct GID by pre-incrementing the shared
 * sg_guid counter during static initialization. The request carries a flag that starts out
 * allowing the gun core to shoot, and whoever holds it must call Release itself. The notification
 * carries the core that shot and reports AutoRelease as true.
 */
using OBDEZA;

#region Requests
public class ReqGunCoreShootBullet : EvtArg
{
    public const string SNAME = "ReqGunCoreShootBullet";
    public static readonly int sm_guid = ++sg_guid;
    static ObjectPool<ReqGunCoreShootBullet> s_pool = new ObjectPool<ReqGunCoreShootBullet>(SNAME);

    public bool m_AllowGunCoreShoot = true;

    public override string Name { get { return SNAME; } }
    public override int GID { get { return sm_guid; } }

    public ReqGunCoreShootBullet() { }
    public static ReqGunCoreShootBullet Acquire() {
        var r = s_pool.Spawn();
        // Reset on every Acquire, since a pooled instance may come back still holding false from
        // its previous use.
        r.m_AllowGunCoreShoot = true;
        return r;
    }

    public override bool AutoRelease { get { return false; } } // custom releasing!
    public override void Release() {
        s_pool.Despawn(this);
    }
}
#endregion

#region Notifications
public class EvtAfterShootLink : EvtArg
{
    public const string SNAME = "EvtAfterShootLink";
    public static readonly int sm_guid = ++sg_guid;
    static ObjectPool<EvtAfterShootLink> s_pool = new ObjectPool<EvtAfterShootLink>(SNAME);
    public BaseGCore core;

    public override string Name { get { return SNAME; } }
    public override int GID { get { return sm_guid; } }

    public EvtAfterShootLink() { }
    public static EvtAfterShootLink Acquire(BaseGCore core) {
        var r = s_pool.Spawn();
        r.core = core;
        return r;
    }

    public override bool AutoRelease { get { return true; } }
    public override void Release() {
        s_pool.Despawn(this);
    }
}
#endregion
