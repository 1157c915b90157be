/*
 * Groups the game's string keys and tuning numbers as constants in small classes, so other code
 * names a layer, resource, level, sound or color by field instead of by literal. Values are
 * matched as text or used directly as numbers, so editing a value changes what every user looks
 * up.
 */
using UnityEngine;

namespace Constants {

public class Layer {
	public const string DEFAULT = "Default";
	public const string UI2D = "2DUI";
	public const string UI3D = "3DUI";
	public const string Enemy = "Enemy";
	public const string EnemyProjectile = "EnemyProjectile";
	public const string Player = "Player";
	public const string PlayerProjectile = "PlayerProjectile";
	public const string LevelTrigger = "LevelTrigger";
	public const string Hittable = "Hittable";
}

public class Save {
	public const string SLOT = "slot";
}

public class DirPathConst {
	public const string RESOURCEPATH = "Assets/Resources";
}

public class Res {
	public const string GlobalScript = "GlobalScript";
	public const string EnergyPanel = "EnergyPanel";
}

public class Data {
	/// <summary>
	/// Precomputed 1/π, so callers can multiply instead of divide.
	/// </summary>
	public const float OneOverPI = 0.31830987f;
	public const uint INVALID_REFID = uint.MaxValue;
	/// <summary>
	/// Sentinel position; static readonly rather than const because a Vector3 cannot be a C#
	/// constant.
	/// </summary>
	public static readonly Vector3 INV_V3POS = new Vector3(-1f, -1f, -1f);
}

public class Setting {
	public const int FIXED_FRAME_PER_SEC = 60;
	/// <summary>
	/// Length of one fixed step in seconds, derived from the rate: 1/60 ≈ 0.0167 s, so changing
	/// FIXED_FRAME_PER_SEC updates it too.
	/// </summary>
	public const float FIXED_FRAME_INTERVAL = 1f / FIXED_FRAME_PER_SEC;
	public const float MAX_ELAPSED_THRESHOLD = 0.5f;
	/// <summary>
	/// If these waits are counted in steps at 60 per second, 150 is 2.5 s and DEATH_WAIT_FF's 210
	/// is 3.5 s.
	/// </summary>
	public const int SWITCH_LEVEL_WAIT_FF = 150;
	public const int DEATH_WAIT_FF = 210;
}

public class Level {
	public const string StartLevel = "Lv1";
	public const string LastLevel = "Lv8";
}

public class Audios {
	/// <summary>
	/// Sound keys that PlayerCtrl passes to AudioCtrl; the string value is the key, and several
	/// differ from the field name, e.g. Death is "DeathFall" and Btn_Hover1 is "BtnHover1".
	/// </summary>
	public const string Footstep1 = "Footsteps1";
	public const string Linked = "Linked";
	public const string NothingAhead = "NothingAhead";
	public const string ShootNonTarget = "ShootNonTarget";
	public const string Unlinked = "Unlinked";
	public const string DoorSlide = "DoorSlide";
	public const string Trigger = "Trigger";
	public const string LightUp = "LightUp";
	public const string LightOff = "LightOff";
	public const string Pickup = "Pickup";
	public const string Ascension = "Ascension";
	public const string Death = "DeathFall";
	public const string Switch_OK = "Switch_OK";
	public const string Switch_Err = "Switch_Err";
	public const string Swing_F = "Swing_F";
	public const string Swing_B = "Swing_B";
	public const string Launch = "Launch";
	public const string Falling = "Falling";
	public const string HighLanded = "HighLanded";
	public const string Jump = "Jump";
	public const string NormalLanded = "NormalLanded";
	public const string Collide = "Collide";
	public const string MechanicalTwist = "MechanicalTwist";
	public const string Mec_Hint = "Mec_Hint";
	public const string Mec_Confirm = "Mec_Confirm";
	public const string Mec_Bang = "Mec_Bang";
	public const string RotateDrive = "RotateDrive";
	public const string Springer = "Springer";
	public const string Btn_Hover1 = "BtnHover1";
	public const string Btn_Click1 = "BtnClick1";
	public const string BulletShoot1 = "BulletShoot1";
	public const string BulletHit1 = "BulletHit1";
	public const string EnergyGet = "EnergyGet";
	public const string GiantHowl = "GiantHowl";
	public const string GiantWaveArm = "GiantWaveArm";
	public const string Creak1 = "Creak1";
	public const string HugeImpact1 = "HugeImpact1";
	public const string GiantRobotStep = "GiantRobotStep";
	public const string GiantRobotHowl = "GiantRobotHowl";
	public const string GiantRobotHintClap = "GiantRobotHintClap";
	public const string GiantRobotClap = "GiantRobotClap";
	public const string GiantRobotSwipe = "GiantRobotSwipe";
	public const string GiantRobotDie = "GiantRobotDie";
}

public class Colors {
	/// <summary>
	/// PlayerCtrl's laser uses NonTargetLaser for ordinary hits and TargetLaser for Shootable
	/// targets; static readonly because a Color cannot be const.
	/// </summary>
	public static readonly Color NonTargetLaser = new Color(0.8745098f, 0.7411765f, 0f);
	public static readonly Color TargetLaser = new Color(0.07450981f, 0.38431373f, 0.5647059f);
}
}
