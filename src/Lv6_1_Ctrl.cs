/*
 * Level controller that resets ambient light, level-trigger colliders and reset lights, and also
 * turns off link drawing on its two RotateDriveCore references; OnSwitch2 turns link drawing back
 * on for both.
 */
using UnityEngine;

public class Lv6_1_Ctrl : OBDEZA.BaseLvCtrl {
  //------------------------------------------------
  public OBDEZA.RotateDriveCore   m_Core1;
  public OBDEZA.RotateDriveCore   m_Core2;
  //------------------------------------------------
  private Animation   m_Anim;
  //------------------------------------------------
  private void Start() {
    base.Start();
    m_Anim = animation;
    Reset();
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
    // Both cores must be assigned in the inspector, because Reset runs from Start and dereferences
    // them.
    m_Core1.AllowDrawLink = m_Core2.AllowDrawLink = false;
  }
  public override void OnDeath() {
    base.OnDeath();
  }
  //------------------------------------------------
  public void OnSwitch2() {
    // Only the next Reset turns link drawing off again.
    m_Core1.AllowDrawLink = true;
    m_Core2.AllowDrawLink = true;
  }
}
