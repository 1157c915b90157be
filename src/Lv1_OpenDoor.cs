using UnityEngine;
using OBDEZA;

/*
  open the door(YellowRoom), when trigger entered
*/
public class Lv1_OpenDoor : MonoBehaviour
{
    private void OnTriggerEnter( Collider c )
    {
        collider.enabled = false;
        var go = LvUtil.GetSceneObjGO();
        go.SendMessage( "OnEnterCellDoorTrigger" );
    }

    private void Reset()
    {
        collider.enabled = true;
    }
} // class Lv1_OpenDoor
