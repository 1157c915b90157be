/*
 * On physical contact with a Player-tagged object, it notifies the Lv1_Ctrl level controller and
 * destroys itself, so the pickup fires only once.
 */
using UnityEngine;
using OBDEZA;

public class Lv1_TouchGDevice : MonoBehaviour
{
    void OnCollisionEnter( Collision c )
    {
        if( c.gameObject.tag == Constants.Tags.Player )
        {
            Lv1_Ctrl lvCtrl = (Lv1_Ctrl) LvUtil.GetLvCtrl();
            lvCtrl.OnTouchGDevice();
            Destroy( gameObject );
        }
    }

    private void Reset()
    {
        collider.enabled = true;
    }
} // class Lv1_TouchGDevice
