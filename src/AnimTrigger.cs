/*
 * Plays the clip named in m_AnimName on the Animation of the object tagged SceneObjs the first
 * time a solid Player collider enters. It then disables its own collider so the clip starts only
 * once, until a Reset message re-enables it.
 */
using UnityEngine;

public class AnimTrigger : MonoBehaviour {
  //------------------------------------------------
  // inspector
  public string   m_AnimName;

  private void Start() {
    Dbg.Assert(!string.IsNullOrEmpty(m_AnimName), "AnimTrigger.Start: no anim is specified on AnimTrigger: {0}", name);
  }
  private void OnTriggerEnter(Collider c) {
    if (!OBDEZA.LvUtil.IsPlayer(c)) {
      return;
    }
    collider.enabled = false;
    // play animation
    GameObject go = OBDEZA.LvUtil.GetSceneObjGO();
    Animation anim = go.animation;
    Dbg.Assert(anim != null, "AnimTrigger.OnTriggerEnter: failed to get Animation component");
    anim.Play(m_AnimName);
  }
  private void Reset() {
    collider.enabled = true;
  }
}
