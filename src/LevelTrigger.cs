/*
 * Starts loading the level named in m_LevelName when a non-trigger Player-tagged collider enters.
 * The collider is disabled first so further contacts can't request the load again, and Reset
 * re-enables it.
 */
using UnityEngine;

public class LevelTrigger : MonoBehaviour {
  //------------------------------------------------
  // inspector
  public string   m_LevelName;
  private void Start() {
    Dbg.Assert(!string.IsNullOrEmpty(m_LevelName), "LevelTrigger.Start: the trigger has not specified next level: {0}", name);
  }
  private void OnTriggerEnter(Collider c) {
    // ignore non-player collider
    if (c.isTrigger || !c.CompareTag(Constants.Tags.Player)) {
      return;
    }
    collider.enabled = false;
    // load level
    OBDEZA.Singleton<OBDEZA.MainCtrl>.Instance.StartLoadLevel(m_LevelName);
  }
  private void Reset() {
    collider.enabled = true;
  }
}
