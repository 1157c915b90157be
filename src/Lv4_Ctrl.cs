/*
 * Level controller whose Reset darkens ambient light, sends Reset to every LevelTrigger-tagged
 * object and hides ResetLight-tagged objects. A death plays the Lv4_Reset clip, and a reported
 * switch plays Lv4_OnSwitch.
 */
using UnityEngine;

public class Lv4_Ctrl : OBDEZA.BaseLvCtrl {
  //------------------------------------------------
  private Animation   m_Anim;
  //------------------------------------------------
  private void Start() {
    base.Start();
    m_Anim = animation;
    // Reset also runs at start, so the first play begins in the state that Reset restores.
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
      // DontRequireReceiver lets tagged objects that have no Reset method be skipped without an
      // error.
      go.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
    }
    GameObject[] lights = GameObject.FindGameObjectsWithTag(Constants.Tags.ResetLight);
    foreach (GameObject go in lights) {
      go.SetActive(false);
    }
  }
  public override void OnDeath() {
    base.OnDeath();
    m_Anim.Play("Lv4_Reset");
  }
  //------------------------------------------------
  public void OnSwitch(Switch1 oneSwitch) {
    oneSwitch.LockSwitch(true);
    m_Anim.Play("Lv4_OnSwitch");
  }
}
