/*
 * Default level controller: Reset darkens ambient light, re-enables the collider on each
 * LevelTrigger-tagged object, which must therefore have one, and deactivates ResetLight-tagged
 * objects. Death handling is only the base behaviour.
 */
using UnityEngine;

public class NormalLvCtrl : OBDEZA.BaseLvCtrl {
  //------------------------------------------------
  private Animation   m_Anim;
  //------------------------------------------------
  private void Start() {
    base.Start();
    m_Anim = animation;
    // Running Reset at start puts the level in the same state that a later reset restores.
    Reset();
  }
  private void Update() {
  }
  //------------------------------------------------
  private void OnGUI() {
    _DrawCursor();
    _DrawFader();
  }
  //------------------------------------------------
  public override void Reset() {
    base.Reset();
    RenderSettings.ambientLight = Color.black;
    GameObject[] tg = GameObject.FindGameObjectsWithTag(Constants.Tags.LevelTrigger);
    foreach (GameObject go in tg) {
      go.collider.enabled = true;
    }
    GameObject[] lights = GameObject.FindGameObjectsWithTag(Constants.Tags.ResetLight);
    foreach (GameObject go in lights) {
      go.SetActive(false);
    }
  }
  public override void OnDeath() {
    base.OnDeath();
  }
}
