/*
 * Runs the first level's scripted sequence through the legacy Animation component. Trigger scripts
 * and the start button call its public handlers, which play or queue named clips. Other methods
 * hand abilities back to the player and pick which cursor is drawn. Start locks every player
 * control and sets a fixed pitch before Reset, so the player can act only once those abilities are
 * granted again.
 */
using UnityEngine;
using OBDEZA;

public class Lv1_Ctrl : BaseLvCtrl
{
    public MeshRenderer m_BigBoardRenderer;
    public Material[] m_MatArray;

    private Animation m_Anim;
    private bool m_ShowCursor;
    private bool m_ShowCursor0;
    private int m_MatIdx;

    void Start()
    {
        base.Start();

        m_Anim = animation;

        var pc = NonBehaviourSingleton<PlayerCtrl>.Instance;
        pc.AllowMove = false;
        pc.AllowRotate = false;
        pc.AllowHandDetail = false;
        pc.AllowShoot = false;
        pc.XRotDeg = -17f;

        // Reset must run here because base Reset creates the Fader that _DrawFader reads on every
        // OnGUI call.
        Reset();
    }

    void Update()
    {
    }

    void OnGUI()
    {
        // m_ShowCursor wins over m_ShowCursor0, and with neither set only the fader is drawn.
        // Reset clears neither flag.
        if( m_ShowCursor )
        {
            _DrawCursor();
        }
        else if( m_ShowCursor0 )
        {
            _DrawCursor( NonBehaviourSingleton<GameUICtrl>.Instance.Cursor0 );
        }
        _DrawFader();
    }

    public override void Reset()
    {
        base.Reset();

        RenderSettings.ambientLight = Color.black;
        // Only active objects are found. DontRequireReceiver lets a tagged object without a Reset
        // method pass silently.
        GameObject[] gos = GameObject.FindGameObjectsWithTag( Constants.Tags.LevelTrigger );
        foreach( var go in gos )
        {
            go.SendMessage( "Reset", SendMessageOptions.DontRequireReceiver );
        }
    }

    public void OnEnterCellDoorTrigger()
    {
        m_Anim.Play( "OpenCellDoor" );
    }

    public void OnEnterRoomTrigger()
    {
        // PlayQueued starts each clip after the earlier ones finish, so these four play strictly
        // in this order.
        m_Anim.PlayQueued( "CloseCellDoor" );
        m_Anim.PlayQueued( "Hello" );
        m_Anim.PlayQueued( "ThrowDeviceOut" );
        m_Anim.PlayQueued( "GetUp" );
    }

    public void OnReachExitTrigger()
    {
        m_Anim.Play( "OpenExitDoor" );
    }

    public void OnTouchGDevice()
    {
        Singleton<AudioCtrl>.Instance.PlayOneShot( Constants.Audios.Pickup );

        m_Anim.Play( "EquipGDevice" );
    }

    public void OnEnterNextLvTrigger()
    {
        Singleton<MainCtrl>.Instance.StartLoadLevel( "Lv2" );
    }

    public void JumpToCurrentLevel()
    {
        var data = NonBehaviourSingleton<ProfileMgr>.Instance.CurrentData;
        if( data.CurrentLevel == Constants.Level.StartLevel )
        {
            return; // do nothing for Lv1
        }
        // Stop halts every clip, including any queued by OnEnterRoomTrigger, before the other
        // level loads.
        m_Anim.Stop();
        NonBehaviourSingleton<PlayerCtrl>.Instance.AllowShoot = true;
        Singleton<MainCtrl>.Instance.StartLoadLevel( data.CurrentLevel );
    }

    public void OnConfirmStart()
    {
        var pc = NonBehaviourSingleton<PlayerCtrl>.Instance;
        pc.AllowRotate = false;
        m_Anim.Play( "StartSequence" );
    }

    public void EnbaleShoot()
    {
        m_ShowCursor = true;
        NonBehaviourSingleton<PlayerCtrl>.Instance.AllowShoot = true;
    }

    public void ChangeDeviceColor()
    {
        GameObject device = GameObject.FindGameObjectWithTag( Constants.Tags.Device );
        TweenColor.Begin( device, 6.0f, Color.white );
    }

    private void _TestAnim( string name )
    {
        m_Anim.Play( name );
    }

    private void _ChangeBigBoardMaterial()
    {
        // The index advances before use, so the first call shows m_MatArray[1]. Each call moves
        // one slot, and a call past the last slot throws.
        m_MatIdx++;
        m_BigBoardRenderer.sharedMaterial = m_MatArray[ m_MatIdx ];
    }

    private void _EnableRotate()
    {
        PlayerCtrl pc = NonBehaviourSingleton<PlayerCtrl>.Instance;
        pc.AllowRotate = true;
        m_ShowCursor0 = true;
    }

    private void _EnableAllMotion()
    {
        var pc = NonBehaviourSingleton<PlayerCtrl>.Instance;
        pc.AllowRotate = true;
        pc.AllowMove = true;
        pc.AllowHandDetail = true;
    }
} // class Lv1_Ctrl
