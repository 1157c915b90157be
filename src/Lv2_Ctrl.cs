/*
 * Controls the second level. The OnOpenEntry_Trigger and OnExitDoor_Trigger messages from the Lv2
 * trigger scripts play door clips, and OnNextLevel_Trigger loads Lv3. OnGUI always draws the
 * cursor and fader. Reset, run at the end of Start, blackens ambient light and re-arms every
 * active LevelTrigger object.
 */
using UnityEngine;
using OBDEZA;

public class Lv2_Ctrl : BaseLvCtrl
{
    private Animation m_Anim;

    // Use this for initialization
    void Start()
    {
        base.Start();

        m_Anim = animation;

        Reset();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnGUI()
    {
        _DrawCursor();
        _DrawFader();
    }

    public override void Reset()
    {
        base.Reset();

        RenderSettings.ambientLight = Color.black;
        GameObject[] gos = GameObject.FindGameObjectsWithTag( Constants.Tags.LevelTrigger );
        foreach( var go in gos )
        {
            go.SendMessage( "Reset", SendMessageOptions.DontRequireReceiver );
        }
    }

    public void OnOpenEntry_Trigger()
    {
        m_Anim.Play( "OpenEntry" );
    }

    public void OnExitDoor_Trigger()
    {
        m_Anim.Play( "OpenExitDoor" );
    }

    public void OnNextLevel_Trigger()
    {
        Singleton<MainCtrl>.Instance.StartLoadLevel( "Lv3" );
    }
} // class Lv2_Ctrl
