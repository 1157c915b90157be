/*
 * Tells the scene object once that the room was entered. The collider stays off until a Reset
 * message re-enables it.
 */
using UnityEngine;
using OBDEZA;

public class Lv1_EnterRoom : MonoBehaviour
{
    private void Reset()
    {
        collider.enabled = true;
    }

    private void OnTriggerEnter( Collider c )
    {
        collider.enabled = false;
        var go = LvUtil.GetSceneObjGO();
        go.SendMessage( "OnEnterRoomTrigger" );
    }
} // class Lv1_EnterRoom
