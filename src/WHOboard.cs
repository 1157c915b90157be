/*
 * Cycles the renderer's shared material through m_Mats, advancing one entry each time the
 * ConfigData.WHOBoardChangeTime interval runs out and wrapping at the end.
 */
using System.Collections.Generic;
using UnityEngine;

public class WHOboard : MonoBehaviour {
  public List<Material>       m_Mats;
  public int                  m_Idx = 0;

  private float               m_TimeLeft;
  private Renderer            m_Renderer;

  private void Start() {
    Dbg.Assert(m_Mats.Count > 0, "WHOBoard.Start: no mat in list");
    m_Renderer = renderer;
    Dbg.Assert(m_Renderer != null, "WHOBoard.Start: failed to get renderer");
    // sharedMaterial swaps the material reference without creating a per-renderer copy.
    m_Renderer.sharedMaterial = m_Mats[0];
    _ResetTime();
  }

  private void Update() {
    m_TimeLeft -= Time.deltaTime;
    if (m_TimeLeft < 0) {
      _ResetTime();
      // With three materials, index 2 wraps to 0.
      m_Idx = (m_Idx + 1) % m_Mats.Count;
      m_Renderer.sharedMaterial = m_Mats[m_Idx];
    }
  }

  private void _ResetTime() {
    m_TimeLeft = OBDEZA.Singleton<OBDEZA.ConfigData>.Instance.WHOBoardChangeTime;
  }
}
