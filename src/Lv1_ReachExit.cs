/*
 * Sends OnReachExitTrigger to the scene object once, then keeps its collider off until a Reset
 * message arrives.
 */
using UnityEngine;
using OBDEZA;

public class Lv1_ReachExit : MonoBehaviour
{
    private void Reset()
    {
        collider.enabled = true;
    }

    private void OnTriggerEnter( Collider c )
    {
        collider.enabled = false;
        var go = LvUtil.GetSceneObjGO();
        go.SendMessage( "OnReachExitTrigger" );
    }
} // class Lv1_ReachExit
