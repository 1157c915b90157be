/*
 * When a solid Player collider enters, disables its own collider so the death fires once, then
 * calls OnDeath on the scene's level controller; a Reset message re-arms it.
 */
using UnityEngine;

public class DeathTrigger : MonoBehaviour {
  private void OnTriggerEnter(Collider c) {
    if (!OBDEZA.LvUtil.IsPlayer(c)) {
      return;
    }
    Dbg.Log("DeathTrigger.OnTriggerEnter: {0}, collider: {1}", c.GetInstanceID(), collider.enabled);
    collider.enabled = false;
    GameObject go = OBDEZA.LvUtil.GetSceneObjGO();
    OBDEZA.BaseLvCtrl script = go.GetComponent<OBDEZA.BaseLvCtrl>();
    script.OnDeath();
  }
  private void Reset() {
    collider.enabled = true;
  }
}
