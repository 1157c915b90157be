/*
 * When the player's solid collider enters, calls the method named m_FuncName on the level
 * controller's object with this trigger's GameObject; RequireReceiver logs an error if no
 * component there has that method.
 */
using UnityEngine;

namespace OBDEZA {
  public class MsgTrigger : MonoBehaviour {
    //------------------------------------------------
    // inspector
    public string   m_FuncName;

    private void OnTriggerEnter(Collider c) {
      if (LvUtil.IsPlayer(c)) {
        BaseLvCtrl lvCtrl = LvUtil.GetLvCtrl();
        Dbg.Assert(lvCtrl != null, "MsgTrigger.OnTriggerEnter: failed to get LvCtrl: {0}", name);
        lvCtrl.SendMessage(m_FuncName, gameObject, SendMessageOptions.RequireReceiver);
      }
    }
  }
}
