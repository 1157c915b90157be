/*
 * Sends OnEnterNextLvTrigger to the scene object on first entry and keeps its collider disabled
 * until a Reset message re-enables it.
 */
using UnityEngine;
using OBDEZA;

/*
  go to Lv2
*/
public class Lv1_ToNextLv : MonoBehaviour
{
    private void Reset()
    {
        collider.enabled = true;
    }

    private void OnTriggerEnter( Collider c )
    {
        collider.enabled = false;
        var go = LvUtil.GetSceneObjGO();
        go.SendMessage( "OnEnterNextLvTrigger" );
    }
} // class Lv1_ToNextLv
