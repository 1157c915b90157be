/*
 * Sends OnExitDoor_Trigger to the scene object on first entry. Its collider stays disabled until a
 * Reset message arrives.
 */
using UnityEngine;
using OBDEZA;

public class Lv2_ExitDoor : MonoBehaviour
{
    private void OnTriggerEnter( Collider c )
    {
        collider.enabled = false;
        var go = LvUtil.GetSceneObjGO();
        go.SendMessage( "OnExitDoor_Trigger" );
    }

    private void Reset()
    {
        collider.enabled = true;
    }
} // class Lv2_ExitDoor
