/*
 * Static helpers for level scripts. They find the object tagged SceneObjs and read its level and
 * reset controllers, raycast from the player camera, fetch camera effect components, test for the
 * player's solid collider and shake the camera. Each controller lookup searches by tag on every
 * call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace OBDEZA {
  //!!! light staff of lv
  public class LvUtil {
    //------------------------------------------------
    public static GameObject GetSceneObjGO() {
      GameObject go = GameObject.FindGameObjectWithTag(Constants.Tags.SceneObjs);
      Dbg.Assert(go != null, "LvUtil.GetSceneObjGO: failed to find GO of sceneObjs");
      return go;
    }
    // 可能是NormalLvCtrl/Lv4_Ctrl/etc
    public static BaseLvCtrl GetLvCtrl() {
      GameObject go = GetSceneObjGO();
      return go.GetComponent<BaseLvCtrl>();
    }
    public static ResetCtrl GetResetCtrl() {
      GameObject go = GetSceneObjGO();
      return go.GetComponent<ResetCtrl>();
    }
    //------------------------------------------------
    public static void NotifyReset(int chkpointId) {
      // If the scene object has no ResetCtrl, only a warning is logged and nothing is reset.
      ResetCtrl resetCtrl = GetResetCtrl();
      if (resetCtrl != null) {
        resetCtrl.ExecuteReset(chkpointId);
      } else {
        Dbg.LogWarn("LvUtil.NotifyReset: cannot get ResetCtrl");
      }
    }
    //------------------------------------------------
    public static Transform GetRayTarget() {
      // Both shorter overloads end up in the three-argument version, which by default uses
      // ConfigData's CanShootLinkLayerMask.
      Vector3 pt;
      return GetRayTarget(out pt);
    }
    public static Transform GetRayTarget(out Vector3 pt) {
      return GetRayTarget(out pt, Singleton<ConfigData>.Instance.CanShootLinkLayerMask);
    }
    // return null if no target
    public static Transform GetRayTarget(out Vector3 pt, int layerMask) {
      // Casts along the camera's forward axis up to MaxLinkLen. A hit returns the collider's
      // transform and puts pt at the contact point. A miss returns null with pt at the far end,
      // e.g. 50 units ahead when MaxLinkLen is 50.
      Transform   camTr = NonBehaviourSingleton<PlayerCtrl>.Instance.CamTr;
      RaycastHit  hit;
      Ray         ray = new Ray(camTr.position, camTr.forward);
      float       maxLinkLen = Singleton<ConfigData>.Instance.MaxLinkLen;
      if (Physics.Raycast(ray, out hit, maxLinkLen, layerMask)) {
        pt = hit.point;
        return (hit.collider.transform);
      } else {
        pt = ray.GetPoint(maxLinkLen);
        return null;
      }
    }
    //------------------------------------------------
    // save GetComponent<...>() operation
    public static FastBloom GetBloomCP() {
      Transform camTr = NonBehaviourSingleton<PlayerCtrl>.Instance.CamTr;
      FastBloom fBloom = camTr.GetComponent<FastBloom>();
      Dbg.Assert(fBloom != null, "LvUtil.GetBloomCP: failed to get fastbloom");
      return fBloom;
    }
    public static CameraMotionBlur GetMotionBlurCP() {
      Transform camTr = NonBehaviourSingleton<PlayerCtrl>.Instance.CamTr;
      CameraMotionBlur motionBlur = camTr.GetComponent<CameraMotionBlur>();
      Dbg.Assert(motionBlur != null, "LvUtil.GetMotionBlurCP: failed to get motion blur");
      return motionBlur;
    }

    public static bool IsPlayer(Collider c) {
      // Only solid colliders tagged Player count; trigger colliders on the player are rejected.
      return (!c.isTrigger && c.CompareTag(Constants.Tags.Player));
    }
    //------------------------------------------------
    public static void ShakeCam(float amount, float duration) {
      Singleton<MainCtrl>.Instance.CRRFEnd.Start(_Job_ShakeCam(amount, duration));
    }
    /// <summary>
    /// Each frame swaps the previous offset for a new random one within radius amount, moving the
    /// camera only by the difference so other camera motion is kept. The last offset is removed at
    /// the end, so no drift remains. The duration is counted in scaled seconds.
    /// </summary>
    private static IEnumerator _Job_ShakeCam(float amount, float duration) {
      yield return 0;   // wait a frame
      Transform camTr = NonBehaviourSingleton<PlayerCtrl>.Instance.CamTr;
      Vector3   prevOffset = Vector3.zero;
      float     curTime = 0.0f;
      while (curTime < duration) {
        curTime += Time.deltaTime;
        Vector3 delta = Random.insideUnitSphere * amount;
        camTr.position += delta - prevOffset;
        prevOffset = delta;
        yield return 0;
      }
      camTr.position -= prevOffset;
    }
  }
}
