/*
 * A level controller whose Reset adds to the base fade-in and blur: it blackens ambient light,
 * sends Reset to every active LevelTrigger object and deactivates every active ResetLight-tagged
 * object. OnDeath plays the Lv3_Reset clip after the base handler, even when the base returned
 * early because the player was already dead.
 */
using UnityEngine;
using OBDEZA;

public class Lv3_Ctrl : BaseLvCtrl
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

        GameObject[] resetLights = GameObject.FindGameObjectsWithTag( Constants.Tags.ResetLight );
        foreach( var go in resetLights )
        {
            go.SetActive( false );
        }
    }

    public override void OnDeath()
    {
        base.OnDeath();
        m_Anim.Play( "Lv3_Reset" );
    }
} // class Lv3_Ctrl
