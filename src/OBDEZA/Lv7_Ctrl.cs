/*
 * Runs a boss-fight level. Lv7_Ctrl applies checkpoint state on Reset, opens the entry door once
 * every hit switch is set, and keeps pooled platforms sliding along X at its live PlatformSpd.
 * Each spawned platform is named PLATFORM_NAME. A gravity trigger releases it to physics, and a
 * recycle trigger hands it back; the controller then spawns one replacement at the next generator
 * in turn. Lv7_GiantRobot picks attacks while its Animator is in Idle, based on the player's
 * height and its remaining HP, and its Msg_ callbacks play sounds, shake the camera and push the
 * player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace OBDEZA {

  public class Lv7_Ctrl : BaseLvCtrl {
    //------------------------------------------------
    // member variables
    public const float StartEnergy0 = 0.0f;
    /// <summary>
    /// Energy that Reset writes at checkpoint 1; StartEnergy0 is the value for checkpoint 0.
    /// </summary>
    public const float StartEnergy1 = 70.0f;
    /// <summary>
    /// Spawned platforms get this name, and the gravity and recycle triggers act only on colliders
    /// whose name matches it exactly.
    /// </summary>
    public const string PLATFORM_NAME = "Platform2";
    //------------------------------------------------
    // inspector
    public List<Transform>    m_PlatformGens;
    public PrefabPool         m_PlatformPool;
    public Transform          m_Checkpoint1;
    public Rigidbody          m_TrapRB;
    public Animation          m_CakeAnim;
    public List<Light>        m_DirLights;
    public List<HitSwitch>    m_HitSwitches;
    public Animator           m_BossAnimator;
    /// <summary>
    /// Speed the platforms get at checkpoint 1; checkpoint 0 sets the live speed to zero instead.
    /// </summary>
    public float              m_PlatformSpd = 1.0f;
    //------------------------------------------------
    // interface to inspector
    public float PlatformSpd {
      get {return m_CurPlatformSpd;}
      set {m_CurPlatformSpd = value;}
    }
    //------------------------------------------------
    private Animation   m_Anim;
    /// <summary>
    /// Lets the door clip play only once; only the checkpoint 0 branch of Reset clears it.
    /// </summary>
    private bool        m_EntryDoorOpened;
    private int         m_CurrentPlatformGen;
    private float       m_CurPlatformSpd = 1.0f;
    private static readonly int HASH_OnResetFight_Trigger = Animator.StringToHash("OnResetFight");
    //------------------------------------------------

    private void Start() {
      base.Start();
      m_Anim = animation;
      EnergyPanel energyModule = EnableEnergyModule(true);
      Dbg.Assert(energyModule != null, "Lv7_Ctrl.Start: failed to get EnergyPanel component");
      Dbg.Assert(m_Checkpoint1 != null, "Lv7_Ctrl.Start: failed to get Checkpoint1");
      Dbg.Assert(m_TrapRB != null, "Lv7_Ctrl.Start: failed to get TrapRB");
      Dbg.Assert(m_CakeAnim != null, "Lv7_Ctrl.Start: failed to get CakeAnim");
      Dbg.Assert(m_DirLights.Count > 0, "Lv7_Ctrl.Start: failed to find dirLights");
      Dbg.Assert(m_BossAnimator != null, "Lv7_Ctrl.Start: failed to get BossAnimator");
      // Hand detail stays off while this controller exists; OnDestroy turns it back on and
      // disables the energy module.
      NonBehaviourSingleton<PlayerCtrl>.Instance.AllowHandDetail = false;
      Reset();
    }
    private void OnDestroy() {
      EnableEnergyModule(false);
      NonBehaviourSingleton<PlayerCtrl>.Instance.AllowHandDetail = true;
    }
    private void Update() {

    }
    private void OnGUI() {
      _DrawCursor();
      _DrawFader();
    }
    //------------------------------------------------
    public override void Reset() {
      // Reset first restores what both checkpoints share: fog on, black ambient light, re-armed
      // triggers and directional lights on. The switch then handles each checkpoint. Checkpoint 0
      // gives zero energy, stopped platforms and a cleared door flag. Checkpoint 1 gives 70 energy
      // and moving platforms, clears the pool, moves the player spawn pose to m_Checkpoint1 and
      // fires the boss's OnResetFight trigger. Any other value is only logged, so energy and speed
      // keep their old values.
      base.Reset();
      RenderSettings.fog = true;
      RenderSettings.ambientLight = Color.black;
      GameObject[] tg = GameObject.FindGameObjectsWithTag(Constants.Tags.LevelTrigger);
      foreach (GameObject go in tg) {
        go.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
      }
      foreach (Light dirLight in m_DirLights) {
        dirLight.gameObject.SetActive(true);
      }
      switch (m_CurrentCheckpoint) {
      case 0:
        m_EnergyModule.Energy = StartEnergy0;
        m_CurPlatformSpd = 0.0f;
        m_EntryDoorOpened = false;
        break;
      case 1:
        m_EnergyModule.Energy = StartEnergy1;
        m_CurPlatformSpd = m_PlatformSpd;
        m_PlatformPool.Clear(true);
        NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerSpawnPos = m_Checkpoint1.position;
        NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerSpawnRot = m_Checkpoint1.rotation;
        m_BossAnimator.SetTrigger(HASH_OnResetFight_Trigger);
        break;
      default:
        Dbg.LogErr("Lv7_Ctrl.Reset: invalid checkpoint: {0}", m_CurrentCheckpoint);
        break;
      }
    }
    public override void OnDeath() {
      base.OnDeath();
    }
    //------------------------------------------------
    public void OnRecyclePlatform(GameObject platformGO) {
      // A platform that came from the pool goes back to it; any other object carrying the platform
      // name is only deactivated. Either way, exactly one new platform is spawned in its place.
      if (m_PlatformPool.IsPoolObj(platformGO)) {
        m_PlatformPool.Despawn(platformGO);
      } else {
        platformGO.SetActive(false);
      }

      int genId = m_CurrentPlatformGen;
      // Round robin: with 3 generators and index 2, this spawn uses generator 2 and the next one
      // uses generator 0. The list must not be empty, since % 0 throws.
      m_CurrentPlatformGen = (m_CurrentPlatformGen + 1) % m_PlatformGens.Count;
      Transform genTransform = m_PlatformGens[genId];

      GameObject platformInst = m_PlatformPool.Spawn();
      platformInst.name = PLATFORM_NAME;
      Transform platformTr = platformInst.transform;
      platformTr.position = genTransform.position;
      Rigidbody platformRb = platformInst.rigidbody;
      // A kinematic body ignores gravity, so the platform slides at PlatformSpd until a
      // Lv7_GravityTrigger clears the flag.
      platformRb.isKinematic = true;
      Lv7_Platform script = platformInst.GetComponent<Lv7_Platform>();
      Dbg.Assert(script != null, "Lv7_Ctrl.OnRecyclePlatform: failed to get Lv7_Platform script");
      script.RandomEnable();
    }
    //------------------------------------------------
    private void OnEnterDoorFrameTrigger(GameObject go) {
      m_CurrentCheckpoint = 1;
      Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.LightOff);
      go.SetActive(false);
    }
    /// <summary>
    /// Hands the trap and the cake to physics. The cake's animation is stopped first so it no
    /// longer drives the cake's transform once the rigidbody stops being kinematic.
    /// </summary>
    private void OnTrapDropTrigger(GameObject src) {
      Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.LightOff);
      Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.HugeImpact1);
      m_TrapRB.isKinematic = false;
      m_CakeAnim.Stop();
      m_CakeAnim.rigidbody.isKinematic = false;
    }
    private void OnEvadeTrigger(GameObject go) {
      _EvadeEnd();
    }
    /// <summary>
    /// Opens the door only once no switch in m_HitSwitches reads 0; the loop stops at, and logs,
    /// the first switch still at 0. An empty list counts as all hit.
    /// </summary>
    private void OnHitSwitchHit(HitSwitch hitswitch) {
      bool allHit = true;
      for (int i = 0; i < m_HitSwitches.Count; i++) {
        HitSwitch oneSwitch = m_HitSwitches[i];
        if (oneSwitch.Value == 0) {
          allHit = false;
          Dbg.Log("Lv7_Ctrl.OnHitSwitchHit: {0} is 0", oneSwitch.name);
          break;
        }
      }
      if (allHit) {
        _OpenEntryDoor();
      }
    }
    //------------------------------------------------
    private void _EvadeEnd() {
    }
    public void DestroyRobotEnd() {
      Singleton<MainCtrl>.Instance.StartLoadLevel("Lv8");
    }
    /// <summary>
    /// Because of the flag, later all-hit reports do nothing until a checkpoint 0 reset clears it.
    /// </summary>
    private void _OpenEntryDoor() {
      if (!m_EntryDoorOpened) {
        m_Anim.Play("Lv7_OpenEntryDoor");
        m_EntryDoorOpened = true;
      }
    }
  }

  //------------------------------------------------
  public class Lv7_GiantRobot : MonoBehaviour {
    //------------------------------------------------
    // const bytes
    private const float STEP_SHAKE_PARAM = 0.01f;
    private const float HOWL_BLUR = 80.0f;
    private const string BGMLIST = "Battle1";
    /// <summary>
    /// Height bands for the sub-action: a player y below 20 gives 2, a y from 20 up to 40 gives 1,
    /// and 40 or more leaves 0. For example, y = 25 gives 1.
    /// </summary>
    private const float UP_PLATFORM_THRES = 40.0f;
    private const float MID_PLATFORM_THRES = 20.0f;
    //------------------------------------------------
    // inspector
    public Transform m_HeadTr;
    public Transform m_RightHandTr;
    public Transform m_LeftHandTr;
    public UIPanel   m_HPPanel;
    public UISprite  m_HPBar;
    public UISprite  m_HPFrame;
    /// <summary>
    /// Each hit removes exactly 1 HP, so this value is the number of hits the robot takes: 300 by
    /// default.
    /// </summary>
    public float m_StartHP = 300.0f;
    public float m_HeadRotateSpd = 10.0f;
    public float m_ClapPower = 50.0f;
    public float m_ClapRadius = 50.0f;
    public float m_SwipePower = 30.0f;
    //------------------------------------------------
    // private variables
    private static readonly int HASH_STATE_IDLE = Animator.StringToHash("Base Layer.Idle");
    private static readonly int HASH_ACTION = Animator.StringToHash("Action");
    private static readonly int HASH_SUBACTION = Animator.StringToHash("SubAction");
    private static readonly int HASH_ONDEAD = Animator.StringToHash("OnDead");
    private float m_CurHP;
    private Animator m_Anim;
    /// <summary>
    /// Stays false until OnResetFight runs; until then Update returns at once, so no attack is
    /// chosen and the HUD isn't updated.
    /// </summary>
    private bool m_Started;
    /// <summary>
    /// With -100, RunningRFCnt - m_PrevFrameBeHit is 100 or more for any non-negative frame count,
    /// so the frame isn't drawn red before the first hit.
    /// </summary>
    private int m_PrevFrameBeHit = -100;
    /// <summary>
    /// Exclusive upper bound for Random.Range: 1 allows only action 0, and 2 allows actions 0 and
    /// 1.
    /// </summary>
    private int m_AvailActionCnt = 1;
    //------------------------------------------------
    private static readonly Color FULL_HP_COLOR = new Color(49/255.0f, 246/255.0f, 0/255.0f);
    private static readonly Color EMPTY_HP_COLOR = new Color(246/255.0f, 77/255.0f, 0/255.0f);
    //------------------------------------------------

    private void Start() {
      Dbg.Assert(m_HeadTr != null, "Lv7_GiantRobot.Start: not set m_HeadTr");
      Dbg.Assert(m_RightHandTr != null, "Lv7_GiantRobot.Start: not set m_RightHandTr");
      Dbg.Assert(m_LeftHandTr != null, "Lv7_GiantRobot.Start: not set m_LeftHandTr");
      m_Anim = GetComponent<Animator>();
    }

    private void Update() {
      if (!m_Started) {return;}
      // 跟着player慢慢转头
      _FacePlayer();
      // 攻击逻辑交给anim
      int curStateHash = m_Anim.GetCurrentAnimatorStateInfo(0).nameHash;
      // The hash of "Base Layer.Idle" matches only that state on layer 0, so attacks are chosen
      // only while the robot idles.
      if (curStateHash == HASH_STATE_IDLE) {
        // The integer Random.Range excludes its max, so with a count of 1 the action is always 0.
        int action = Random.Range(0, m_AvailActionCnt);
        if (action == 1) {
          int subAction = 0;
          float playerHeight = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerTr.position.y;
          if (playerHeight < MID_PLATFORM_THRES) {
            subAction = 2;
          } else if (playerHeight < UP_PLATFORM_THRES) {
            subAction = 1;
          }
          m_Anim.SetInteger(HASH_SUBACTION, subAction);
        }
        m_Anim.SetInteger(HASH_ACTION, action);
      } else {
        m_Anim.SetInteger(HASH_ACTION, -1);
      }

      // 更新hud
      float hpScale = m_CurHP / m_StartHP;
      // The frame stays red for ten RunningRFCnt frames after the latest hit.
      if (TimeMgr.RunningRFCnt - m_PrevFrameBeHit < 10) {
        m_HPFrame.color = Color.red;
      } else {
        m_HPFrame.color = Color.Lerp(EMPTY_HP_COLOR, FULL_HP_COLOR, hpScale);
      }
      m_HPBar.fillAmount = hpScale;

      // There are three phases. Above 0.66 only action 0 is allowed, and above 0.33 actions 0 and
      // 1. At or below 0.33 the count stays as it was and the Animator runs at 1.5 times speed
      // until OnResetFight sets it back to 1.
      if (hpScale > 0.66f) {
        m_AvailActionCnt = 1;
      } else if (hpScale > 0.33f) {
        m_AvailActionCnt = 2;
      } else {
        m_Anim.speed = 1.5f;
      }
    }

    //------------------------------------------------
    // interface
    public void OnBeHit(HitData data) {
      // The hit data is ignored and one HP is removed per call; every hit that leaves HP at or
      // below 0 sets OnDead.
      m_CurHP--;
      m_PrevFrameBeHit = TimeMgr.RunningRFCnt;
      if (m_CurHP <= 0.0f) {
        m_Anim.SetTrigger(HASH_ONDEAD);
      }
    }
    /// <summary>
    /// Pushes the player away from the right hand with an impulse of m_SwipePower, using the clap
    /// radius, then turns the player's CapsuleCollider off for two seconds.
    /// </summary>
    public void OnSwipeHit() {
      Singleton<AudioCtrl>.Instance.PlayOneShotFollow(Constants.Audios.HugeImpact1, NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerTr);
      Rigidbody playerRb = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerRb;
      playerRb.AddExplosionForce(
        m_SwipePower, m_RightHandTr.position, m_ClapRadius, 0.0f, ForceMode.Impulse
      );
      StartCoroutine(_Job_DisablePlayerCollider());
    }
    //------------------------------------------------
    // animation callback
    private void Msg_FootStep(int cnter) {
      Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.GiantRobotStep, m_HeadTr);
      // cnter scales the shake: a cnter of 3 gives 0.03 for 0.3 seconds.
      LvUtil.ShakeCam(STEP_SHAKE_PARAM * cnter, 0.3f);
    }
    private void Msg_Howl() {
      Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.GiantRobotHowl, m_HeadTr);
      LvUtil.ShakeCam(0.06f, 2.0f);
      LvUtil.GetLvCtrl().SetBlur(HOWL_BLUR);
    }
    private void Msg_StartBGM() {
      Singleton<AudioCtrl>.Instance.StartPlaylist();
    }
    private void Msg_HintClap() {
      Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.GiantRobotHintClap);
    }
    private void Msg_Clap() {
      Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.GiantRobotClap);
      LvUtil.ShakeCam(0.06f, 2.0f);
      Rigidbody playerRb = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerRb;
      playerRb.AddExplosionForce(
        m_ClapPower, m_RightHandTr.position, m_ClapRadius, 0.0f, ForceMode.Impulse
      );
    }
    private void Msg_HintSwipe() {
      Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.GiantRobotSwipe, m_RightHandTr);
    }
    private void Msg_HideHP() {
      m_HPPanel.gameObject.SetActive(false);
    }
    private void Msg_ShowHP() {
      m_HPPanel.gameObject.SetActive(true);
    }
    private void Msg_FallDeath() {
      Singleton<AudioCtrl>.Instance.FadePlaylist(0.0f, 1.0f);
      Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.GiantRobotDie);
    }
    private void Msg_End() {
      // The cast yields null for any other controller type, so this callback needs the scene's
      // controller to be a Lv7_Ctrl.
      Lv7_Ctrl lvCtrl = LvUtil.GetLvCtrl() as Lv7_Ctrl;
      lvCtrl.DestroyRobotEnd();
    }
    /// <summary>
    /// Restores full HP, enables the fight logic in Update and returns the Animator from the low-HP
    /// 1.5 speed to normal.
    /// </summary>
    private void OnResetFight() {
      m_CurHP = m_StartHP;
      m_Started = true;
      m_Anim.speed = 1.0f;
    }
    //------------------------------------------------
    private void _FacePlayer() {
      Transform   playerTr = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerTr;
      Vector3     dir = (playerTr.position - m_HeadTr.position).normalized;
      Quaternion  targetRot = QUtil.LookAtZY(dir, Vector3.up);
      Quaternion  curRot = m_HeadTr.rotation;
      // The head turns by at most m_HeadRotateSpd * deltaTime degrees per frame; 10 degrees per
      // second at 0.02 s per frame is 0.2 degrees.
      Quaternion  newRot = Quaternion.RotateTowards(curRot, targetRot, m_HeadRotateSpd * Time.deltaTime);
      m_HeadTr.rotation = newRot;
    }
    private IEnumerator _Job_DisablePlayerCollider() {
      // Re-enables the same collider it disabled, after two seconds of scaled game time.
      Transform playerTr = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerTr;
      Collider col = playerTr.GetComponent<CapsuleCollider>();
      col.enabled = false;
      yield return new WaitForSeconds(2.0f);
      col.enabled = true;
    }
  }

  //------------------------------------------------
  public class Lv7_GiantRobotHead : Hittable {
    //------------------------------------------------
    // inspector
    public Lv7_GiantRobot m_MainRobotScript;

    private void Start() {
      Dbg.Assert(m_MainRobotScript != null, "Lv7_GiantRobotHead.Start: failed to get m_MainRobotScript");
    }

    public override void OnBeHit(HitData data) {
      base.OnBeHit(data);
      m_MainRobotScript.OnBeHit(data);
    }
  }

  //------------------------------------------------
  public class Lv7_GravityTrigger : MonoBehaviour {
    /// <summary>
    /// Clears isKinematic on the platforms that OnRecyclePlatform spawned kinematic, so gravity
    /// acts on them from here on.
    /// </summary>
    private void OnTriggerEnter(Collider c) {
      if (c.name == Lv7_Ctrl.PLATFORM_NAME) {
        c.attachedRigidbody.isKinematic = false;
      }
    }
  }
  /// <summary>
  /// Moves along world X each physics step at the controller's live PlatformSpd, and holds the
  /// contents rolled by RandomEnable.
  /// </summary>
  public class Lv7_Platform : MonoBehaviour {
    //------------------------------------------------
    // private variables
    private const float ENERGY_RND_THRES = 0.7f;
    /// <summary>
    /// The rolls are independent: Random.value below 0.7 shows energy on about 70 percent of
    /// spawns, and below 0.3 shows the gun core on about 30 percent.
    /// </summary>
    private const float GUNCORE_RND_THRES = 0.3f;
    //------------------------------------------------
    // inspector
    public GameObject m_EnergyPrefab;
    /// <summary>
    /// Created from m_EnergyPrefab and parented to this platform on the first roll that wants
    /// energy; later rolls only toggle it.
    /// </summary>
    public GameObject m_EnergyInst;
    public GameObject m_GunCore;
    public Transform  m_EnergySpawnPt;

    private Rigidbody m_Rb;

    private void Start() {
      m_Rb = rigidbody;
    }

    /// <summary>
    /// Speed 1 with a 0.02 s step moves 0.02 units per step, and speed 0 holds the platform still.
    /// The cast needs the scene's controller to be a Lv7_Ctrl.
    /// </summary>
    private void FixedUpdate() {
      Lv7_Ctrl lvCtrl = LvUtil.GetLvCtrl() as Lv7_Ctrl;
      float platformSpd = lvCtrl.PlatformSpd;
      m_Rb.MovePosition(m_Rb.position + new Vector3(platformSpd * Time.fixedDeltaTime, 0.0f, 0.0f));
    }
    public void RandomEnable() {
      bool enableEnergy = (UnityEngine.Random.value < ENERGY_RND_THRES);
      if (enableEnergy) {
        if (m_EnergyInst) {
          m_EnergyInst.SetActive(true);
        } else {
          m_EnergyInst = Instantiate(m_EnergyPrefab, m_EnergySpawnPt.position, m_EnergySpawnPt.rotation) as GameObject;
          Misc.AddChild(transform, m_EnergyInst);
        }
      } else {
        if (m_EnergyInst) {
          m_EnergyInst.SetActive(false);
        }
      }
      bool enableGunCore = (UnityEngine.Random.value < GUNCORE_RND_THRES);
      m_GunCore.SetActive(enableGunCore);
    }
  }
  public class Lv7_PlatformRecycleTrigger : MonoBehaviour {
    /// <summary>
    /// Each arriving platform is passed on, and the controller removes it and spawns one
    /// replacement at the next generator.
    /// </summary>
    private void OnTriggerEnter(Collider c) {
      if (c.name == Lv7_Ctrl.PLATFORM_NAME) {
        Lv7_Ctrl lvCtrl = LvUtil.GetLvCtrl() as Lv7_Ctrl;
        lvCtrl.OnRecyclePlatform(c.gameObject);
      }
    }
  }
  public class Lv7_SwipeHit : MonoBehaviour {
    //------------------------------------------------
    // inspector
    public Lv7_GiantRobot m_RobotScript;

    private void Start() {
      Dbg.Assert(m_RobotScript != null, "Lv7_SwipeHit.Start: m_RobotScirpt is null");
    }

    private void OnCollisionEnter(Collision c) {
      if (c.collider.CompareTag(Constants.Tags.Player)) {
        m_RobotScript.OnSwipeHit();
      }
    }
  }
}
