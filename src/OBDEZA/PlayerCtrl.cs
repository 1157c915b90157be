/*
 * Drives the first-person player. Each physics step, FixedUpdate moves the rigidbody from input,
 * tracks ground and contact state in step counters, and handles jumping and link shooting. It then
 * updates animator flags, idle hand motions, landing and collision sounds, wind sound and camera
 * motion blur. PlayerCollide feeds OnCollision, OnTrigger and OnGroundedTrigger, which only record
 * flags and lists; these hold whatever was reported since the last ResetCollisionInfos. OnRFUpdate
 * runs per real frame and turns camera and body from look input, while m_IsLinked is written only
 * by NotifyLink, NotifyUnlink and _Reset.
 */
using Constants;
using KopiLua;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace OBDEZA {
public class PlayerCtrl: NonBehaviourSingleton<PlayerCtrl> {
	/// <summary>
	/// Pitch limit in degrees, applied by _FacingDir in both directions.
	/// </summary>
	const float XRotLimit = 75.0f;
	/// <summary>
	/// Counts here are in FixedUpdate steps. NON_GROUND_LIMIT is both the jump grace window after
	/// leaving ground and the air time above which a landing arms the normal-landed sound.
	/// </summary>
	const int NON_GROUND_LIMIT = 25;
	/// <summary>
	/// Jump cooldown: m_PrevJumpCnter must exceed 50, so a jump needs at least 51 steps since the
	/// previous jump or since _Reset.
	/// </summary>
	const int THRES_PREV_JUMP = 50;
	/// <summary>
	/// Contact-free steps needed before airborne movement is allowed; see _AllowMove.
	/// </summary>
	const int ANTI_WALLWALK_THRES=2;
	/// <summary>
	/// Speed threshold shared by the wind sound, motion blur, high-landing and collide-sound
	/// checks.
	/// </summary>
	const float PLAY_WINDSND_SPD_THRES_LOW=15f;
	const float PLAY_WINDSND_SPD_THRES_HIGH=40f;
	const float PLAY_WINDSND_VOLUME_LOW=0.1f;
	const int NON_COLLIDE_THRES=25;
	const float BLUR_LOW_THRES=5f;
	/// <summary>
	/// Sentinel for m_PrevCollideSpd meaning no contact recorded; being negative it never passes
	/// the speed checks against 15.
	/// </summary>
	const float NO_COLLIDE_SPD=-1f;

	//animator
	public static readonly int HASH_IsShooting = Animator.StringToHash("IsShooting");
	public static readonly int HASH_IsLinked = Animator.StringToHash("IsLinked");
	public static readonly int HASH_IsLocomotion = Animator.StringToHash("IsLocomotion");
	/// <summary>
	/// Index of the hand-detail animator layer; HASH_STATE_Empty is the idle state there, hashed
	/// with the layer prefix to match nameHash.
	/// </summary>
	public const int	ANIMATOR_LAYER_DETAIL = 1;
	public static readonly int HASH_STATE_Empty= Animator.StringToHash("Detail.Empty");


	override public void Init() {
		base.Init();
		// Finds the player and camera and fills the fields that every later update dereferences.
		_InitPlayer();
	}

	override public void Fini() {
		base.Fini();
	}

	public void OnLevelWasLoaded() {
		// A newly loaded scene has new player and camera objects, so references and the spawn
		// point are looked up again.
		_InitPlayer();
	}

	public bool IsDead {
		get { return m_IsDead; }
		set { m_IsDead = value; }
	}

	public Vector3 PlayerSpawnPos {
		get { return m_PlayerSpawnPos; }
		set { m_PlayerSpawnPos = value; }
	}

	public Quaternion PlayerSpawnRot {
		get { return m_PlayerSpawnRot; }
		set { m_PlayerSpawnRot = value; }
	}

	/// <summary>
	/// Read from config on every access, so a changed config value applies on the next step.
	/// </summary>
	float	BLUR_DECREASE_SPD 	{ get { return Singleton<ConfigData>.Instance.BlurDecreaseSpd; } }

	public bool FreezeControl {
		set { m_IsFreezeControl = value; }
		get { return m_IsFreezeControl; }
	}

	public bool EnableAnimator {
		get { return m_Animator.enabled; }
		set { m_Animator.enabled = value; }
	}

	public float XRotDeg {
		get { return m_XRotDeg; }
		set { m_XRotDeg = value; }
	}

	public bool AllowShoot {
		set { 
			// A counter, not a flag: each false decrements and each true increments, and shooting
			// is allowed while the count is at least 0. Starting from 0, two false sets followed
			// by one true leave -1, so shooting stays blocked; sets must be paired.
			if(value) { 
				++m_AllowShoot;
			}
			else {
				--m_AllowShoot;
			}
		}
		get { return m_AllowShoot >= 0; }
	}

	public bool AllowMove {
		set { m_AllowMove = value; }
		get { return m_AllowMove; }
	}

	public bool AllowRotate {
		set { m_AllowRotate = value; }
		get { return m_AllowRotate; }
	}

	public bool AllowHandDetail {
		set { m_AllowHandDetail = value; }
		get { return m_AllowHandDetail; }
	}

	public Transform PlayerTr {
		get { return m_PlayerTr; }
	}

	public Rigidbody PlayerRb {
		get { return m_PlayerRB; }
	}

	public Transform CamTr {
		get { return m_CamTr; }
	}

	public bool IsLinked {
		get { return m_IsLinked; }
	}

	public bool IsGrounded {
		get { return m_IsGrounded; }
	}

	public bool IsCollided {
		get { return m_IsCollided; }
	}

	//for physics calculation
	public void FixedUpdate() { 
		// Stays zero unless movement is allowed, because it is compared with zero later to drive
		// footsteps and the locomotion flag.
		Vector3 velocity = Vector3.zero;

		var configData = Singleton<ConfigData>.Instance;
		float	spd		= configData.PlayerSpd; 
		float	jmpForce= configData.JumpForce;
		float	mul		= 1f;
		bool	isShooting = false;

		//check if we need to reset current level
		_ChkResetLevel();

		if(!m_IsLinked && !m_IsFreezeControl && _AllowMove()) { 
			if(InputCtrl.GetBool(InputCtrl.ACT_RUNNING)) { 
				// Running doubles both axis inputs.
				mul = 2f; 
			}

			float forwardMov = InputCtrl.GetFloat(InputCtrl.ACT_FORWARD) * mul;
			float horMov = InputCtrl.GetFloat(InputCtrl.ACT_HORIZONTAL) * mul;

			//player horizontal moving
			float forwardVel = forwardMov*spd;
			// Applied as a direct position offset scaled by TimeMgr's delta, not through rigidbody
			// velocity, so gravity and jump velocity are left untouched.
			velocity += m_PlayerTr.forward * forwardVel * TimeMgr.RealScaledDeltaTime;
			float horVel = horMov*spd;
			velocity += m_PlayerTr.right * horVel * TimeMgr.RealScaledDeltaTime;

			// mul is reused as the input magnitude for footstep pacing: forward 1 and sideways 1
			// while running give sqrt(4+4) ≈ 2.83.
			mul = Mathf.Sqrt(forwardMov*forwardMov + horMov*horMov);
			DbgWatcher.AddEntry("FootstepSpd", string.Format("playerSpd: {0}, fwdInput:{1}, horInput:{2}", spd, forwardMov, horMov));

			m_PlayerRB.position += velocity;
		}

		//collision update
		if(m_IsCollided) { 
			// A collide sound is armed only for a contact after more than 25 contact-free steps
			// whose recorded speed exceeds 15, so continuous contact does not repeat it.
			if(m_NonCollideCnter > NON_COLLIDE_THRES && m_PrevCollideSpd > PLAY_WINDSND_SPD_THRES_LOW) { 
				m_SoundInfo.canPlayCollide = true;
			}
			m_NonCollideCnter = 0;
		}
		else { 
			++m_NonCollideCnter;
		}

		//on ground or in air
		if(IsGrounded) { 
			//footstep is moving
			if(velocity != Vector3.zero) { 
				_PlayFootstepSound(mul);
			}

			// Any air time counts as a landing; _OnLanded decides which sound, if any, is armed.
			if(m_NonGroundCnter > 0) { 
				_OnLanded(m_NonGroundCnter);
			}

			// The air counter clears only on a real collision, so while only the grounded trigger
			// reports, it keeps its value and _OnLanded runs again each step.
			if(IsCollided) 
				m_NonGroundCnter = 0;
		}
		else { 
			++m_NonGroundCnter;
			_InAir(m_NonGroundCnter);
		}

		//user attempt
		if(!m_IsLinked && !m_IsFreezeControl) { 
			//jump
			if(m_NonGroundCnter < NON_GROUND_LIMIT &&
				m_PrevJumpCnter > THRES_PREV_JUMP && InputCtrl.GetBool(InputCtrl.ACT_JUMP))
			{  
				// A jump needs fewer than 25 steps since last ground and more than 50 since the
				// previous jump. VelocityChange adds jmpForce to vertical velocity regardless of
				// mass, and the cooldown counter grows on every step without a jump.
				m_PrevJumpCnter = 0;
				m_PlayerRB.AddForce(0, jmpForce, 0, ForceMode.VelocityChange);
				_PlayJumpSound();
			}
			else { 
				++m_PrevJumpCnter;
			}

			//shooting
			isShooting = InputCtrl.GetBool(InputCtrl.ACT_LINK);
			// Called every step while the link input is held; ShootLink's own interval check
			// limits the real rate.
			if(AllowShoot && isShooting) { 
				ShootLink();
			}
		}

		//state update
		m_Animator.SetBool(HASH_IsLocomotion, velocity != Vector3.zero);
		m_Animator.SetBool(HASH_IsLinked, m_IsLinked);
		m_Animator.SetBool(HASH_IsShooting, isShooting);

		// Idle hand motions run only while standing, unlinked and not shooting; otherwise the
		// detail layer is forced back to Empty.
		_HandDetailUpdate(!m_IsLinked && !isShooting && IsGrounded && m_AllowHandDetail);
		// Consumes and clears this step's sound flags, so it must stay after the collision and
		// landing checks above.
		_PlayCollisionSound();
		_WindSoundUpdate();
		_MotionBlurUpdate();
	}

	//update per real frame
	public void OnRFUpdate() { 
		DbgWatcher.AddEntry("AllowShoot:", m_AllowShoot.ToString());

		DbgWatcher.AddEntry("IsGround:", IsGrounded.ToString());
		DbgWatcher.AddEntry("IsLinked:", IsLinked.ToString());
		DbgWatcher.AddEntry("IsCollided:", IsCollided.ToString());
		DbgWatcher.AddEntry("RBSpd:", string.Format("{0}, mag: {1:F3}", m_PlayerRB.velocity, m_PlayerRB.velocity.magnitude));

		// Look rotation is applied here, per real frame, not in FixedUpdate.
		_FacingDir();
	}
	
	//update per game frame
	public void OnFFUpdate() { 

	}

	//OnFFUpdate but after regular update
	public void OnLateUpdate() { 
	}

	public void ResetCollisionInfos() { 
		// Clears everything the physics callbacks recorded; after this, the grounded and collided
		// flags reflect only later reports.
		m_IsGrounded = false;
		m_IsCollided = false;
		m_PrevCollideSpd = NO_COLLIDE_SPD;

		m_CollisionInfos.Clear();

		// Trigger infos come from Mem.New in OnTrigger, so each goes back through Mem.Del before
		// the list drops it.
		foreach(var info in m_TriggerInfos)
			Mem.Del(info);
		m_TriggerInfos.Clear();
	}

	public void OnGroundedTrigger(Collider c) { 
		m_IsGrounded = true;
	}

	public void OnCollision(Collision c) { 
		m_IsCollided = true;
		// Keeps only the relative speed of the latest reported contact; _OnLanded and the
		// collide-sound check read it.
		m_PrevCollideSpd = c.relativeVelocity.magnitude;

		m_CollisionInfos.Add(c);
	}

	public void OnTrigger(Collider c, CollideState s) { 
		TriggerInfo info = Mem.New<TriggerInfo>();
		info.m_TriggerTr = c.transform;
		info.m_State = s;

		m_TriggerInfos.Add(info);
	}

	public void SetBlur(float v) { 
		m_Blur.enabled = true; 
		// Can only raise blur strength; _MotionBlurUpdate eases it back down later.
		m_Blur.maxVelocity = Mathf.Max(m_Blur.maxVelocity, v);
	}

	//methods
	public void ShootLink() { 
		ConfigData configData = Singleton<ConfigData>.Instance;

		// Ignored while linked or within ShootInterval seconds of the last shot. The timestamp is
		// taken before the ray test, so misses also use up the interval.
		if(!m_IsLinked && (TimeMgr.RunningTime - m_LastShootTime) > configData.ShootInterval) { 
			m_LastShootTime = TimeMgr.RunningTime;

			Vector3 contactPt;
			Transform hitTr = LvUtil.GetRayTarget(out contactPt);
			DbgWatcher.AddEntry("RayTarget:", hitTr==null?"null":hitTr.name);

			if(hitTr != null) { 
				// A Shootable hit links only if its BaseGCore agrees, and m_IsLinked is set later
				// by NotifyLink, not here. Other hits still draw a laser and fire the event with
				// null; a miss only plays the nothing-ahead sound.
				if(hitTr.CompareTag(Constants.Tags.Shootable)) {
					var linkable = hitTr.GetComponent<BaseGCore>();
					if(linkable.CanLink()) {
						linkable.ReqLink();
						_DrawLaser(hitTr, contactPt);

						GlobalEventSet.Instance.FireEvent(EvtAfterShootLink.Acquire(linkable));
					}
					else { 
						_PlayNothingAheadSound();
					}
				}
				else { 
					_PlayShootNonTargetSound();
					_DrawLaser(hitTr, contactPt);
					GlobalEventSet.Instance.FireEvent(EvtAfterShootLink.Acquire(null));
				}
			}
			else { 
				_PlayNothingAheadSound();
			}
		}
	}

	//called directly by linkable 
	public void NotifyUnlink() { 
		// Zeroing the laser counter ends the drawing coroutine's loop, which then hides the
		// renderer.
		_PlayUnlinkedSound();
		_StopLinkLaser();

		m_IsLinked = false;
	}

	public void NotifyLink() { 
		_PlayLinkedSound();

		// m_IsLinked blocks movement, jumping and shooting in FixedUpdate.
		m_IsLinked = true;
	}

	public void NotifyRespawn() { 
		_Reset();
	}

	//auxilliaries
	static void _ChkResetLevel() { 
		// The back-quote key restarts the current scene by name.
		if(Input.GetKeyDown(KeyCode.BackQuote)) { 
			MainCtrl.Instance.StartLoadLevel(Application.loadedLevelName);
		}
	}

	void _InitPlayer() { 
		//get ptr
		{
			var playerObj = GameObject.FindGameObjectWithTag(Constants.Tags.Player);
			Dbg.Assert(playerObj != null, "PlayerCtrl._InitPlayer: failed to get player object");
			// Objects are found by tag; the assertions report a missing object or component, and
			// later code assumes each one exists.
			m_PlayerTr = playerObj.transform;

			m_Animator = playerObj.GetComponent<Animator>();
			Dbg.Assert(m_Animator != null, "PlayerCtrl._InitPlayer: failed to get animator");

			m_PlayerRB = m_PlayerTr.rigidbody;
			Dbg.Assert(m_PlayerRB != null, "PlayerCtrl._InitPlayer: failed to get player Rigidbody");

			m_LaserRenderer = m_PlayerTr.GetComponentInChildren<LineRenderer>();
			Dbg.Assert(m_LaserRenderer != null, "PlayerCtrl._InitPlayer: failed to get laser renderer");
		}
		//get cam
		{
			var camObj = GameObject.FindGameObjectWithTag(Constants.Tags.MainCam);
			Dbg.Assert(camObj != null, "PlayerCtrl._InitPlayer: failed to get MainCamera object");

			m_CamTr = camObj.transform;
			m_Blur = m_CamTr.GetComponent<CameraMotionBlur>();
			Dbg.Assert(m_Blur != null, "PlayerCtrl._InitPlayer: failed to get motionBlur script");
		}

		// The spawn point is wherever the player stands when the scene is set up; _Reset moves the
		// player back there.
		m_PlayerSpawnPos = m_PlayerTr.position;
		m_PlayerSpawnRot = m_PlayerTr.rotation;

		_Reset();
	}

	/// <summary>
	/// Restores the spawn transform and clears motion, link state, counters and effects. Zeroing
	/// m_PrevJumpCnter means jumps are refused for the first 51 steps after any reset.
	/// </summary>
	void _Reset() { 
		m_PlayerTr.position = m_PlayerSpawnPos;
		m_PlayerTr.rotation = m_PlayerSpawnRot;

		m_PlayerRB.velocity = m_PlayerRB.angularVelocity = Vector3.zero;

		var bloomCP = LvUtil.GetBloomCP();
		bloomCP.intensity = 0.25f;

		m_XRotDeg = 0f;

		m_IsLinked = false;

		_DisableWindSound();

		m_NonGroundCnter = m_NonCollideCnter= m_PrevJumpCnter = 0;
		m_PrevCollideSpd = NO_COLLIDE_SPD;

		
		m_Blur.enabled = false;
	}

	void _FacingDir() { 
		if(!m_AllowRotate)
			return;

		ConfigData cfg = Singleton<ConfigData>.Instance;
		float xMul = cfg.XRotMul; 
		float yMul= cfg.YRotMul;
		float rotX = InputCtrl.GetFloat(InputCtrl.ACT_CAM_XROT)*xMul;
		float rotY = InputCtrl.GetFloat(InputCtrl.ACT_CAM_YROT)*yMul;

		// Pitch accumulates in m_XRotDeg, clamped to ±75, and goes to the camera alone. Yaw turns
		// the whole player body, so movement direction follows it.
		m_XRotDeg = Mathf.Clamp(m_XRotDeg+rotX, -XRotLimit, XRotLimit);
		m_CamTr.localEulerAngles = new Vector3(m_XRotDeg, 0, 0);

		//rotate Y
		m_PlayerTr.Rotate(Vector3.up, rotY);
	}

	void _StopLinkLaser() { 
		// The drawing coroutine decrements this counter and stops once it is no longer positive.
		m_LaserCnter = 0;
	}

	void _OnLanded(int nonGroundedCnter) { 
		// A last contact speed above 15 arms the high-landing sound; otherwise only air time over
		// 25 steps arms the normal one. After _Reset the speed is -1, so the first landing can
		// only be normal.
		float spd = m_PrevCollideSpd;

		if(spd > PLAY_WINDSND_SPD_THRES_LOW) { 
			m_SoundInfo.canPlayHighLanded = true;
		}
		else if(nonGroundedCnter > NON_GROUND_LIMIT) { 
			m_SoundInfo.canPlayNormalLanded = true;
		}
	}

	void _InAir(int nonGroundCnter) { 
	}

	void _WindSoundUpdate() { 
		// Uses the full rigidbody speed, falling included; _EnableWindSound sets the volume from
		// it.
		float spd = m_PlayerRB.velocity.magnitude;
		if(spd > PLAY_WINDSND_SPD_THRES_LOW) { 
			_EnableWindSound(spd);
		}
		else { 
			DbgWatcher.AddEntry("WindSound", "disable");
			_DisableWindSound();
		}
	}

//draw laser
	void _DrawLaser(Transform hitTr, Vector3 contactPt) { 
		MainCtrl.Instance.CRRFEnd.Start(_Job_DrawLaser(hitTr, contactPt));
	}

//coroutines
	IEnumerator _Job_DrawLaser(Transform hitTr, Vector3 contactPt) { 
		yield return 0;	//wait one frame for stablizing info

		ConfigData configD = Singleton<ConfigData>.Instance;
		bool bIsTarget = false;
		Color c = Colors.NonTargetLaser;

		// Shootable hits get the target color, but that laser is drawn only if the link was
		// confirmed during the one-frame wait.
		if(hitTr.CompareTag(Constants.Tags.Shootable)) { 
			c = Colors.TargetLaser;
			bIsTarget = true;
		}

		//can't touch 'em
		if(bIsTarget && !m_IsLinked)
			yield break;

		m_LaserRenderer.enabled = true;
		// int.MaxValue keeps a target laser until _StopLinkLaser zeroes the counter; other lasers
		// last LaserLastTime converted to frames, rounded up.
		m_LaserCnter = bIsTarget?int.MaxValue:TimeMgr.Timespan2FF_Ceil(configD.LaserLastTime);
		m_LaserRenderer.SetColors(c, c);

		while(m_LaserCnter > 0) { 
			//target is deleted
			if(!hitTr) 
				break;

			// Endpoints refresh every frame: a target laser follows the target, other lasers stay
			// on the fixed hit point, and the loop ends if the target is destroyed.
			Vector3 pt0 = m_LaserRenderer.transform.position;
			Vector3 pt1 = (bIsTarget?hitTr.position:contactPt);

			//pos
			m_LaserRenderer.SetPosition(0, pt0);
			m_LaserRenderer.SetPosition(1, pt1);

			//size
			float dist = (pt0 - pt1).magnitude;
			// The texture repeats once per 3 units, at least once: 12 units gives scale 4.
			// sharedMaterial changes the material shared by every renderer that uses it.
			const float SIZE_FACTOR = 3.0f;
			float xscale = Mathf.Max(1f, dist/SIZE_FACTOR);
			m_LaserRenderer.sharedMaterial.mainTextureScale = new Vector2(xscale, 1f);
			
			yield return 0;
			--m_LaserCnter;
		}

		m_LaserRenderer.enabled = false;
	}

	//can move ? 
	bool _AllowMove() { 
		// Movement is refused when disabled, or when airborne with a contact in the last 2 steps,
		// so pushing into a wall mid-air gives no movement. Falling clear of a wall, movement
		// returns after 2 contact-free steps.
		if(!m_AllowMove || (!m_IsGrounded && m_NonCollideCnter < ANTI_WALLWALK_THRES)) 
			return false;

		return true;
	}

	//hand details
	void _HandDetailUpdate(bool allowUpdate) { 
		if(allowUpdate) { 
			// A new motion starts only while the detail layer sits in Empty, so a playing motion
			// is not restarted.
			var stateInfo = m_Animator.GetCurrentAnimatorStateInfo(ANIMATOR_LAYER_DETAIL);
			if(stateInfo.nameHash != HASH_STATE_Empty)
				return;

			ConfigData configD = Singleton<ConfigData>.Instance;
			List<int> detailStates= configD.HandDetailStates;
			int rndRange = configD.HandDetailRndRange;
			int availMotionCnt = detailStates.Count;
			Dbg.Assert(rndRange >= availMotionCnt, "PlayerCtrl._HandDetailUpdate: rndRange:{0}, availMotionCnt:{1}", rndRange, availMotionCnt);

			// Integer Random.Range excludes the upper bound, and only the top availMotionCnt
			// values play. With rndRange 100 and 3 states, st is 97 and values 97 to 99 pick
			// states 0 to 2: a 3% chance per step.
			int val = Random.Range(0, rndRange);
			int st  = rndRange - availMotionCnt;
			if(val >= st) { 
				m_Animator.Play(detailStates[val-st], ANIMATOR_LAYER_DETAIL);
			}
		}
		else { 
			m_Animator.Play(HASH_STATE_Empty, ANIMATOR_LAYER_DETAIL);
		}
	}

	bool _IsCollidedWithSpringer() { 
		// Scans this step's trigger records for a Springer; Unity's null check skips destroyed
		// transforms.
		for(int i = 0; i < m_TriggerInfos.Count; ++i) { 
			var info = m_TriggerInfos[i];
			if(info.m_TriggerTr) { 
				var pSpringer = info.m_TriggerTr.GetComponent<Springer>();
				if(pSpringer != null) { 
					return true;
				}
			}
		}

		return false;
	}

	//sound
	public class SoundInfo { 
		/// <summary>
		/// Flags armed during a step and consumed and cleared by _PlayCollisionSound at the end of
		/// the same FixedUpdate.
		/// </summary>
		public bool	canPlayCollide;
		public bool canPlayNormalLanded;
		public bool canPlayHighLanded;

		public SoundInfo() { }

		public void Reset() { 
			canPlayHighLanded = canPlayCollide = canPlayNormalLanded = false;
		}
	}

	void _MotionBlurUpdate() { 
		float spd = m_PlayerRB.velocity.magnitude;
		if(spd > PLAY_WINDSND_SPD_THRES_LOW) { 
			m_Blur.enabled = true;
			// Target blur grows with speed over the threshold: speed 25 gives (25-15)*2+5 = 25.
			// Increases apply at once; decreases ease at BLUR_DECREASE_SPD per second.
			float toV = (spd-PLAY_WINDSND_SPD_THRES_LOW)*2+BLUR_LOW_THRES;
			if(m_Blur.maxVelocity > toV) { 
				toV = Mathf.MoveTowards(m_Blur.maxVelocity, toV, BLUR_DECREASE_SPD*Time.fixedDeltaTime);
			}

			m_Blur.maxVelocity = toV;
			DbgWatcher.AddEntry("motionBlur", toV.ToString());
		}
		else if(m_Blur.enabled) { 
			// Below the threshold, blur eases toward 0 and switches off at or below 5, the
			// strength the fast branch starts from.
			m_Blur.maxVelocity = Mathf.MoveTowards(m_Blur.maxVelocity, 0, BLUR_DECREASE_SPD*Time.fixedDeltaTime);
			DbgWatcher.AddEntry("motionBlur", m_Blur.maxVelocity.ToString());

			if(m_Blur.maxVelocity <= BLUR_LOW_THRES)
				m_Blur.enabled = false;
		}
		else { 
			DbgWatcher.AddEntry("motionBlur", "disable");
		}
	}

	void _PlayCollisionSound() { 
		// Springer contacts silence all three sounds; otherwise one plays by priority (high
		// landing, collide, normal landing). The flags reset either way.
		if(!_IsCollidedWithSpringer()) { 
			if(m_SoundInfo.canPlayHighLanded) { 
				_PlayHighDropLandedSound();
			}
			else if(m_SoundInfo.canPlayCollide) { 
				_PlayCollideSound();
			}
			else if(m_SoundInfo.canPlayNormalLanded) { 
				_PlayNormalLandedSound();
			}
		}
		m_SoundInfo.Reset();
	}

//exposes some sound interface
	void _PlayNothingAheadSound() { 
		Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.NothingAhead);
	}

	void _PlayLinkedSound() { 
		Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.Linked);
	}

	void _PlayShootNonTargetSound() { 
		Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.ShootNonTarget);
	}

	void _PlayUnlinkedSound() { 
		Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.Unlinked);
	}

	void _PlayFootstepSound(float mul) { 
		Singleton<AudioCtrl>.Instance.SetFootstepSpeed(mul);
		Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.Footstep1);
	}

	void _PlayHighDropLandedSound() { 
		Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.HighLanded);
	}

	void _PlayNormalLandedSound() { 
		Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.NormalLanded);
	}

	void _PlayJumpSound() { 
		Singleton<AudioCtrl>.Instance.PlayOneShot(Constants.Audios.Jump);
	}

	void _DisableWindSound() { 
		// Does nothing if no AudioCtrl instance exists.
		if(AudioCtrl.HasInst) { 
			AudioCtrl.Instance.StopSound(Constants.Audios.Falling);
		}
	}

	void _EnableWindSound(float spd) { 
		Singleton<AudioCtrl>.Instance.PlayOneShotFollow(Constants.Audios.Falling, m_PlayerTr);

		// Volume rises linearly from 0.1 at speed 15 to 1 at speed 40 and stays at 1 above: speed
		// 27.5 gives 0.55.
		float lerp = Mathf.InverseLerp(PLAY_WINDSND_SPD_THRES_LOW, PLAY_WINDSND_SPD_THRES_HIGH, spd);
		lerp = Mathf.Clamp01(lerp);
		float volume = Mathf.Lerp(PLAY_WINDSND_VOLUME_LOW, 1f, lerp);
		DbgWatcher.AddEntry("WindSound", volume.ToString());
		Singleton<AudioCtrl>.Instance.SetSoundGroupVolumeImmidiate(Constants.Audios.Falling, volume);
	}

	void _PlayCollideSound() { 
		AudioCtrl.Instance.PlayOneShot(Constants.Audios.Collide);
	}

	//components
	Transform	m_PlayerTr;
	Rigidbody		m_PlayerRB;
	LineRenderer	m_LaserRenderer;
	Animator 		m_Animator;
	CameraMotionBlur m_Blur;

	//member
	Transform	m_CamTr;
	bool 		m_IsLinked;
	bool 		m_IsGrounded;
	bool 		m_IsCollided;
	float 		m_LastShootTime	= -1f;
	float		m_PrevCollideSpd= NO_COLLIDE_SPD;
	bool		m_IsFreezeControl;
	float		m_XRotDeg;
	bool 		m_AllowRotate = true;
	bool 		m_AllowMove = true;
	bool		m_AllowHandDetail = true;
	bool 		m_IsDead;
	Vector3		m_PlayerSpawnPos= Vector3.zero;
	Quaternion	m_PlayerSpawnRot= Quaternion.identity;
	List<Collision>		m_CollisionInfos = new List<Collision>();
	List<TriggerInfo>	m_TriggerInfos	 = new List<TriggerInfo>();

	//cnters
	int			m_AllowShoot;
	/// <summary>
	/// m_AllowShoot starts at 0, so shooting is allowed until AllowShoot is set false. m_LaserCnter
	/// counts laser-drawing iterations, and the other counters count FixedUpdate steps.
	/// </summary>
	int			m_LaserCnter;
	int 		m_NonGroundCnter;
	int 		m_NonCollideCnter;
	int 		m_PrevJumpCnter;

	/// <summary>
	/// Pooled record of one trigger callback; OnDespawn clears the transform and resets the state
	/// to End.
	/// </summary>
	public class TriggerInfo: BRecyclable { 
		public Transform m_TriggerTr;
		public CollideState	m_State = CollideState.End;

		public override void OnDespawn() { 
			m_State = CollideState.End;
			m_TriggerTr = null;
		}
	}

	SoundInfo m_SoundInfo = new SoundInfo();
}}
