using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using LitJson;
using System.Linq;
using OBDEZA;

/// <summary>
/// a helper class for time & frame management.
/// To reduce execution cost, 60 fixed-frames-per-second is used throughout the game.
/// You need to follow these rules:
/// 1. physics code should occur in FixedUpdate().
/// 2. ui-update & rendering code should occur in Update(). note that not all Update() calls are followed by Render.
/// </summary>
public class TimeMgr : NonBehaviourSingleton<TimeMgr>
{
	/// <summary>
	/// The game assumes 60 fixed frames per second. Every frame/seconds conversion below uses this
	/// constant, not Time.fixedDeltaTime.
	/// </summary>
	private const int FIXED_FRAME_PER_SECOND = 60;
	/// <summary>
	/// About 0.016667 seconds per fixed frame.
	/// </summary>
	private const float TIME_PER_FIXED_FRAME = 1f / FIXED_FRAME_PER_SECOND;

	/// <summary>
	/// Holds the last Time.deltaTime. It is scaled by Time.timeScale, so it is near 0 while paused.
	/// </summary>
	private float	m_RFScaledTime;
	private int		m_FixedFrameCnt;
	private int		m_PausedFixedFrameCount;
	private int		m_PausedRealFrameCount;

	public override void Init()
	{
	}
	/// <summary>
	/// Call this once per rendered frame. If it is skipped, RealScaledDeltaTime goes stale and
	/// paused real frames are not counted.
	/// </summary>
	public void OnRFUpdate()
	{
		m_RFScaledTime = Time.deltaTime;
		if(_IsPaused())
		{
			m_PausedRealFrameCount++;
		}
	}
	public override void Fini()
	{
	}

#region properties
	public static int FixedFrameCount { get { return Instance.m_FixedFrameCnt; }}
	
	public static int RealFrameCount { get { return Time.frameCount; }}
	
	public static float RealScaledDeltaTime { get { return Instance.m_RFScaledTime; }}
	
	/// <summary>
	/// Counts only fixed frames ticked while not paused. For example, 600 ticks with 120 of them
	/// paused gives 480.
	/// </summary>
	public static int RunningFFCnt { get { return Instance.m_FixedFrameCnt - Instance.m_PausedFixedFrameCount; }}
	
	/// <summary>
	/// Unity's own frame counter minus the paused frames counted in OnRFUpdate. It is only accurate
	/// if OnRFUpdate runs every frame.
	/// </summary>
	public static int RunningRFCnt { get { return TimeMgr.RealFrameCount - Instance.m_PausedRealFrameCount; }}
	/// <summary>
	/// This property is usually used for ths sake of particular animation,
	/// it must follow the convention that the time param >= 0.
	/// </summary>
	public static float RunningTime { get { return RunningFFCnt*TIME_PER_FIXED_FRAME; }}
#endregion

	#region methods
	/// <summary>
	/// Call this once per fixed step. Both counters advance in the same call, so RunningFFCnt never
	/// goes negative.
	/// </summary>
	public void OnFFUpdate()
	{
		m_FixedFrameCnt++;
		if(_IsPaused())
		{
			m_PausedFixedFrameCount++;
		}
	}
	/// <summary>
	/// For example, 90 frames gives 1.5 seconds.
	/// </summary>
	public static float FF2Timespan(int ffcnt) { return TIME_PER_FIXED_FRAME*ffcnt; }
	
	/// <summary>
	/// Returns a fractional frame count. For example, 0.25 seconds gives 15.
	/// </summary>
	public static float Timespan2FF(float time) { return time*FIXED_FRAME_PER_SECOND; }
	
	/// <summary>
	/// Rounds partial frames up. For example, 0.02 seconds is 1.2 frames, which gives 2 (Floor
	/// gives 1).
	/// </summary>
	public static int Timespan2FF_Ceil(float time)
	{
		float fcnt = Timespan2FF(time);
		return Mathf.CeilToInt(fcnt);
	}
	public static int Timespan2FF_Floor(float time)
	{
		float fcnt = Timespan2FF(time);
		return Mathf.FloorToInt(fcnt);
	}

	/// <summary>
	/// Only a time scale of about zero counts as paused. Slow motion, such as 0.5, still counts as
	/// running.
	/// </summary>
	private bool _IsPaused()
	{
		return Mathf.Approximately(0f, Time.timeScale);
	}
	#endregion
}

namespace OBDEZA
{
	public class V3Ext
	{
		/// <summary>
		/// Changes the caller's vector in place. The component that is not named keeps its value.
		/// </summary>
		public static void ReplaceXY(ref Vector3 v, float x, float y)
		{
			v.x = x;
			v.y = y;
		}
		public static void ReplaceXY2(ref Vector3 v3, ref Vector2 v2)
		{
			v3.x = v2.x;
			v3.y = v2.y;
		}
		public static void ReplaceXY(ref Vector3 v3, ref Vector3 src)
		{
			v3.x = src.x;
			v3.y = src.y;
		}
		public static void ReplaceXZ(ref Vector3 v3, float x, float z)
		{
			v3.x = x;
			v3.z = z;
		}
		/// <summary>
		/// The 2D y component goes into z.
		/// </summary>
		public static void ReplaceXZ2(ref Vector3 v3, ref Vector2 v2)
		{
			v3.x = v2.x;
			v3.z = v2.y;
		}
		public static void ReplaceXZ(ref Vector3 v3, ref Vector3 src)
		{
			v3.x = src.x;
			v3.z = src.z;
		}
	}

	/// <summary>
	/// Parse string as int returns default 0 if fail
	/// </summary>
	public class DataUtil
	{
		/// <summary>
		/// Null, empty, malformed or out-of-range input all return def. For unsigned parsing, "-1"
		/// also returns def.
		/// </summary>
		public static int ParseAsInt(string s, int def = 0)
		{
			int r = 0;
			bool bOK = int.TryParse(s, out r);
			return bOK ? r : def;
		}

		public static uint ParseAsUint(string s, uint def = 0)
		{
			uint r = 0;
			bool bOK = uint.TryParse(s, out r);
			return bOK ? r : def;
		}

		/// <summary>
		/// Uses the current culture's decimal separator.
		/// </summary>
		public static float ParseAsFloat(string s, float def = 0)
		{
			float r = 0;
			bool bOK = float.TryParse(s, out r);
			return bOK ? r : def;
		}

		public static double ParseAsDouble(string s, double def = 0)
		{
			double r = 0;
			bool bOK = double.TryParse(s, out r);
			return bOK ? r : def;
		}

		/// <summary>
		/// Name matching is case-sensitive, and numeric strings are accepted even if they match no
		/// defined member. A null or unknown name returns default(T) after a warning. T must be the
		/// enum type passed in, or the cast throws.
		/// </summary>
		public static T ParseAsEnum<T>(string s, Type eType)
		{
			try {
				return (T)System.Enum.Parse(eType, s);
			}
			catch(System.ArgumentException) {
				Dbg.LogWarn("DataUtil.ParseAsEnum: failed to parse {0} as {1}", s, eType.ToString());
				return default(T);
			}
		}
	}
	/// <summary>
	/// helps with reusing memory through ObjectPool<T>
	/// </summary>
	public class Mem
	{
		public static T New<T>() where T: class, new()
		{
			ObjectPool<T> op = ObjectPool<T>.ForceAcquire();
			return op.Spawn();
		}
		/// <summary>
		/// Return an object with the same T it was created with, so it goes back to that type's
		/// pool.
		/// </summary>
		public static void Del<T>(T obj) where T: class, new()
		{
			ObjectPool<T> op = ObjectPool<T>.ForceAcquire();
			op.Despawn(obj);
		}
		/// <summary>
		/// action when each object returns to the pool, ** not first initialized **
		/// </summary>
		/// <param name="resetAction"></param>
		public static void SetResetAction<T>(Action<T> resetAction) where T: class, new()
		{
			// Replaces any reset action set earlier for this T.
			ObjectPool<T> op = ObjectPool<T>.ForceAcquire();
			op.ResetAction = resetAction;
		}
		/// <summary>
		/// action when each fresh object is created
		/// </summary>
		/// <param name="initAction"></param>
		public static void SetFirstInitAction<T>(Action<T> initAction) where T: class, new()
		{
			ObjectPool<T> op = ObjectPool<T>.ForceAcquire();
			op.InitAction = initAction;
		}
	}
	// UID Generator
	public class UID
	{
		public enum Q
		{
			CR = 0,	// coroutine tasks (FrameTask)
			
			/// <summary>
			/// Q_CNT sizes the counter array, so new queues must be added above it.
			/// </summary>
			Q_CNT	// do not append additional items after this
		}
		/// <summary>
		/// One counter per queue, all starting at 0.
		/// </summary>
		public static uint[] s_ids = Enumerable.Repeat<uint>(0, (int)Q.Q_CNT).ToArray();
		/// <summary>
		/// Returns the current value, then advances. The first Get(CR) returns 0, and Peek(CR) then
		/// returns 1. Past uint.MaxValue the counter wraps to 0.
		/// </summary>
		public static uint Get(Q que) { return s_ids[(int)que]++; }
		public static string GetAsString(Q que) { return Get(que).ToString(); }
		public static uint Peek(Q que) { return s_ids[(int)que]; }
	}

	public class Pair<T, U>
	{
		public Pair(T f, U s) { first = f; second = s; }
		public T first;
		public U second;
		public T x{get{return first;}set{first=value;}}
		public U y{get{return second;}set{second=value;}}
	}

	public class IOUtil
	{
		public static void WriteAllText(string pathName, string content)
		{
			File.WriteAllText(pathName, content);
		}

		public static void WriteAllBytes(string pathName, byte[] bytes)
		{
			File.WriteAllBytes(pathName, bytes);
		}
	}

	// platform specific path
	public class PathUtil
	{
		public static string GetDocumentPath(string filename)
		{
			return Path.Combine(Application.persistentDataPath, filename);
		}

		// use '/' as separator
		// path1 is greedy
		public static string Combine(string path1, string path2)
		{
			string pathName = Path.Combine(path1, path2);
			return ForceForwardSlash(pathName);
		}

		/// <summary>
		/// Only the last extension is removed: "dir/a.tar.gz" gives "dir/a.tar". A bare "a.png"
		/// gives "a", with no leading slash.
		/// </summary>
		public static string StripExtension(string path)
		{
			string dirName = Path.GetDirectoryName(path);
			string fileName = Path.GetFileNameWithoutExtension(path);
			if (dirName.Length == 0) {
				return fileName;
			}
			return dirName + '/' + fileName;
		}

		public static string ForceForwardSlash(string path)
		{
			return path.Replace('\\', '/');
		}
	}

	// using LitJson library
	public class Json
	{
		// helpers
		public static string ToStr(object obj)
		{
			return Json.ToStr(obj, true);
		}
		public static string ToStr(object obj, bool bIndented)
		{
			if (bIndented) {
				// The shared writer keeps its output between calls, so it must be reset first or
				// output from an earlier call would prefix this one.
				s_PrettyWriter.Reset();
				JsonMapper.ToJson(obj, s_PrettyWriter);
				return s_PrettyWriter.ToString();
			}
			else {
				return JsonMapper.ToJson(obj);
			}
		}

		public static T ToObj<T>(string str)
		{
			return JsonMapper.ToObject<T>(str);
		}
		public static object ToObj(string str, Type t)
		{
			return JsonMapper.ToObject(str, t);
		}




		// temp vars for single-thread memory saving
		static JsonWriter		s_PrettyWriter = null;


		/// <summary>
		/// Runs before the first use of Json, so s_PrettyWriter is never null in ToStr.
		/// </summary>
		static Json()
		{
			s_PrettyWriter = new JsonWriter();
			s_PrettyWriter.PrettyPrint = true;
		}
	}

	// convert a regular object (with Json-serializable attrs) to disk as Json,
	// can be used to save structured data
	public class Dumper
	{
		// use: Dumper.Dump(obj);
		public static void Dump<T>(T obj)
		{
			// Named from local time to the second. Two dumps in the same second get the same name,
			// and the second dump overwrites the first.
			string filename = System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".dump";
			Dump<T>(obj, filename);
		}
		/// <summary>
		/// A relative path resolves against the process working directory. An existing file is
		/// overwritten.
		/// </summary>
		public static void Dump<T>(T obj, string path)
		{
			string str = Json.ToStr(obj, true);
			using (StreamWriter sw = new StreamWriter(path)) {
				sw.Write(str);
			}
		}
	}

	public class QUtil
	{
		public static Quaternion LookAt(LookAtMtd mtd, Vector3 lookDir, Vector3 refDir)
		{
			switch(mtd) {
			case LookAtMtd.XY:	return LookAtXY(lookDir, refDir);
			case LookAtMtd.XZ:	return LookAtXZ(lookDir, refDir);
			case LookAtMtd.YX:	return LookAtYX(lookDir, refDir);
			case LookAtMtd.YZ:	return LookAtYZ(lookDir, refDir);
			case LookAtMtd.ZX:	return LookAtZX(lookDir, refDir);
			case LookAtMtd.ZY:	return LookAtZY(lookDir, refDir);
			// An unknown method is logged and yields no rotation instead of throwing.
			default:
				Dbg.LogErr("QUtil.LookAt: unexpected method: {0}", mtd);
				return Quaternion.identity;
			}
		}
		/// <summary>
		/// z follows lookDir. y is rebuilt perpendicular to z through two cross products, so refDir
		/// only needs to be non-parallel. Neither input needs to be normalized.
		/// </summary>
		public static Quaternion LookAtZY(Vector3 lookDir, Vector3 refDir)
		{
			Vector3 z = lookDir;
			Vector3 y = refDir;
			Vector3 x;
			// special case 1, lookDir & refDir are all up
			if (z == Vector3.up && y == Vector3.up) {
				y = -Vector3.forward;
				x = Vector3.right;
			}
			else {
				x = Vector3.Cross(y, z);
				// special case 2, lookDir & refDir are linear
				if (x == Vector3.zero) {
					y = Vector3.up;
					x = Vector3.Cross(y, z);
				}
				y = Vector3.Cross(z, x);
			}
			return Quaternion.LookRotation(z, y);
		}
		public static Quaternion LookAtZX(Vector3 lookDir, Vector3 refDir)
		{
			Vector3 z = lookDir;
			Vector3 x = refDir;
			Vector3 y;
			// special case 1, lookDir & refDir are all up
			if (z == Vector3.right && x == Vector3.right) {
				x = -Vector3.forward;
				y = Vector3.up;
			}
			else {
				y = Vector3.Cross(z, x);
				// special case 2, lookDir & refDir are linear
				if (y == Vector3.zero) {
					x = Vector3.right;
					y = Vector3.Cross(z, x);
				}
				x = Vector3.Cross(y, z);
			}
			return Quaternion.LookRotation(z, y);
		}
		/// <summary>
		/// Cross(x, y) gives z, and LookRotation(z, y) then leaves the local x axis pointing along
		/// lookDir.
		/// </summary>
		public static Quaternion LookAtXY(Vector3 lookDir, Vector3 refDir)
		{
			Vector3 x = lookDir;
			Vector3 y = refDir;
			Vector3 z;
			// special case 1, lookDir & refDir are all up
			if (x == Vector3.up && y == Vector3.up) {
				y = -Vector3.forward;
				z = -Vector3.right;
			}
			else {
				z = Vector3.Cross(x, y);
				// special case 2, lookDir & refDir are linear
				if (z == Vector3.zero) {
					y = Vector3.up;
					z = Vector3.Cross(x, y);
				}
				y = Vector3.Cross(z, x);
			}
			return Quaternion.LookRotation(z, y);
		}
		// when we have lookDir & refDir, we can pass <x, z, x> or <z, y, z>,
		// but note that <x, z, y> is not allowed since they are not using right-handed axis.
		public static Quaternion LookAtXZ(Vector3 lookDir, Vector3 refDir)
		{
			Vector3 x = lookDir;
			Vector3 z = refDir;
			Vector3 y;
			// special case 1, lookDir & refDir are all up
			if (x == Vector3.forward && z == Vector3.forward) {
				z = -Vector3.right;
				y = Vector3.up;
			}
			else {
				y = Vector3.Cross(z, x);
				// special case 2, lookDir & refDir are linear
				if (y == Vector3.zero) {
					z = Vector3.forward;
					y = Vector3.Cross(z, x);
				}
				z = Vector3.Cross(x, y);
			}
			return Quaternion.LookRotation(z, y);
		}

		public static Quaternion LookAtYX(Vector3 lookDir, Vector3 refDir)
		{
			Vector3 y = lookDir;
			Vector3 x = refDir;
			Vector3 z;
			// special case 1, lookDir & refDir are all up
			if (y == Vector3.right && x == Vector3.right) {
				x = Vector3.down;
				z = Vector3.forward;
			}
			else {
				z = Vector3.Cross(x, y);
				// special case 2, lookDir & refDir are linear
				if (z == Vector3.zero) {
					x = Vector3.right;
					z = Vector3.Cross(x, y);
				}
				x = Vector3.Cross(y, z);
			}
			return Quaternion.LookRotation(z, y);
		}
		public static Quaternion LookAtYZ(Vector3 lookDir, Vector3 refDir)
		{
			Vector3 y = lookDir;
			Vector3 z = refDir;
			Vector3 x;
			// special case 1, lookDir & refDir are all up
			if (y == Vector3.forward && z == Vector3.forward) {
				z = Vector3.down;
				x = Vector3.right;
			}
			else {
				x = Vector3.Cross(y, z);
				// special case 2, lookDir & refDir are linear
				if (x == Vector3.zero) {
					z = Vector3.forward;
					x = Vector3.Cross(y, z);
				}
				z = Vector3.Cross(x, y);
			}
			return Quaternion.LookRotation(z, y);
		}

		/// <summary>
		/// similar to Quaternion.LookRotation(), convert XNA left-hand Quaternion to Unity right hand.
		/// </summary>
		/// <param name="q"></param>
		/// <returns></returns>
		public static Quaternion ReflectX_YZ(Quaternion q)
		{
			Vector3 lookDir = q * Vector3.forward;
			Vector3 refDir = q * Vector3.up;
			Vector3 targLookDir = Vector3.Reflect(lookDir, Vector3.right);
			Vector3 targRefDir = Vector3.Reflect(refDir, Vector3.right);
			return Quaternion.LookRotation(targLookDir, targRefDir);
		}

		public static Quaternion ReflectX_XZ(Quaternion q)
		{
			Vector3 lookDir = q * Vector3.forward;
			Vector3 refDir = q * Vector3.right;
			Vector3 targLookDir = Vector3.Reflect(lookDir, Vector3.right);
			Vector3 targRefDir = Vector3.Reflect(refDir, Vector3.right);
			// Crossing the mirrored look and right axes gives the negated mirror of up, which
			// keeps the result a valid rotation.
			Vector3 targUpDir = Vector3.Cross(targLookDir, targRefDir);
			return Quaternion.LookRotation(targLookDir, targUpDir);
		}

		public static Quaternion ReflectX_XY(Quaternion q)
		{
			Vector3 lookDir = q * Vector3.right;
			Vector3 refDir = q * Vector3.up;
			Vector3 targLookDir = Vector3.Reflect(lookDir, Vector3.right);
			Vector3 targRefDir = Vector3.Reflect(refDir, Vector3.right);
			Vector3 targUpDir = Vector3.Cross(targLookDir, targRefDir);
			return Quaternion.LookRotation(targUpDir, targRefDir);
		}

		/// <summary>
		/// Same as ReflectX_YZ, but it mirrors across the plane with the given normal.
		/// </summary>
		public static Quaternion Reflect_YZ(Quaternion q, Vector3 planeNormal)
		{
			Vector3 lookDir = q * Vector3.forward;
			Vector3 refDir = q * Vector3.up;
			Vector3 targLookDir = Vector3.Reflect(lookDir, planeNormal);
			Vector3 targRefDir = Vector3.Reflect(refDir, planeNormal);
			return Quaternion.LookRotation(targLookDir, targRefDir);
		}

		public static Quaternion Reflect_XZ(Quaternion q, Vector3 planeNormal)
		{
			Vector3 lookDir = q * Vector3.forward;
			Vector3 refDir = q * Vector3.right;
			Vector3 targLookDir = Vector3.Reflect(lookDir, planeNormal);
			Vector3 targRefDir = Vector3.Reflect(refDir, planeNormal);
			Vector3 targUpDir = Vector3.Cross(targLookDir, targRefDir);
			return Quaternion.LookRotation(targLookDir, targUpDir);
		}

		public static Quaternion Reflect_XY(Quaternion q, Vector3 planeNormal)
		{
			Vector3 lookDir = q * Vector3.right;
			Vector3 refDir = q * Vector3.up;
			Vector3 targLookDir = Vector3.Reflect(lookDir, planeNormal);
			Vector3 targRefDir = Vector3.Reflect(refDir, planeNormal);
			Vector3 targUpDir = Vector3.Cross(targLookDir, targRefDir);
			return Quaternion.LookRotation(targUpDir, targRefDir);
		}

		/// <summary>
		/// For example, (0,0,0,2) gives (0,0,0,1). If execution continues past the assertion, a
		/// zero length gives NaN components.
		/// </summary>
		public static Quaternion Normalize(Quaternion rot)
		{
			float len = Mathf.Sqrt(rot.x*rot.x + rot.y*rot.y + rot.z*rot.z + rot.w*rot.w);
			Dbg.Assert(len != 0f, "QUtil.Normalize: the given Quaternion is all 0");
			rot.x /= len;
			rot.y /= len;
			rot.z /= len;
			rot.w /= len;
			return rot;
		}
	}
}

// extension methods
namespace ExtMethods
{
	// handy methods for Dictionary<K, V>
	public static class DictExt
	{
		/// <summary>
		/// Get the value of key or null.
		/// </summary>
		public static V TryGet<K, V>(this Dictionary<K, V> dict, K key) where V: class
		{
			V v = null;
			if (dict.TryGetValue(key, out v)) {
				return v;
			}
			else {
				return null;
			}
		}
		/// <summary>
		/// Get the value of key or defVal.
		/// Also if not present, insert KV pair of defVal (could be null).
		/// </summary>
		public static V ForceGet<K, V>(this Dictionary<K, V> dict, K key, V defVal) where V: class
		{
			V v = null;
			if (dict.TryGetValue(key, out v)) {
				return v;
			}
			else {
				dict.Add(key, defVal);
				return defVal;
			}
		}
		/// <summary>
		/// Stores null for a missing key, so the key then counts as present.
		/// </summary>
		public static V ForceGet<K, V>(this Dictionary<K, V> dict, K key) where V: class
		{
			return ForceGet<K, V>(dict, key, null);
		}
	}

	/// <summary>
	/// Extension method for Transform
	/// </summary>
	public static class TransformExt
	{
		/// <summary>
		/// quick-copy from one transform to another, can simplify code style.
		/// </summary>
		public static void CopyLocal(this Transform tr, Transform from)
		{
			tr.localPosition = from.localPosition;
			tr.localRotation = from.localRotation;
			tr.localScale = from.localScale;
		}
		/// <summary>
		/// Only the local scale is copied. Under parents with different scale, the world size will
		/// differ.
		/// </summary>
		public static void CopyWorld(this Transform tr, Transform from)
		{
			tr.position = from.position;
			tr.rotation = from.rotation;
			tr.localScale = from.localScale;
		}

		public static void LookAtZY(this Transform tr, Vector3 targetPos, Vector3 newY)
		{
			// note that y is a compromised axis
			tr.LookAt(targetPos, newY);
		}
		public static void LookAtZX(this Transform tr, Vector3 targetPos, Vector3 newX)
		{
			Vector3 z = targetPos - tr.position;
			Quaternion rotation = QUtil.LookAtZX(z, newX);
			tr.rotation = rotation;
		}
		public static void LookAtXY(this Transform tr, Vector3 targetPos, Vector3 newY)
		{
			Vector3 x = targetPos - tr.position;
			Quaternion rotation = QUtil.LookAtXY(x, newY);
			tr.rotation = rotation;
		}
		public static void LookAtXZ(this Transform tr, Vector3 targetPos, Vector3 newZ)
		{
			Vector3 x = targetPos - tr.position;
			Quaternion rotation = QUtil.LookAtXZ(x, newZ);
			tr.rotation = rotation;
		}
		public static void LookAtYX(this Transform tr, Vector3 targetPos, Vector3 newX)
		{
			Vector3 y = targetPos - tr.position;
			Quaternion rotation = QUtil.LookAtYX(y, newX);
			tr.rotation = rotation;
		}
		public static void LookAtYZ(this Transform tr, Vector3 targetPos, Vector3 newZ)
		{
			Vector3 y = targetPos - tr.position;
			Quaternion rotation = QUtil.LookAtYZ(y, newZ);
			tr.rotation = rotation;
		}
		/// <summary>
		/// Depth-first search in child order. It checks tr itself first and returns the first
		/// match.
		/// </summary>
		public static Transform FindByName(this Transform tr, string name)
		{
			if (tr.name == name) {
				return tr;
			}
			for (int i = 0; i < tr.childCount; i++) {
				Transform childTr = tr.GetChild(i);
				Transform ret = FindByName(childTr, name);
				if (ret != null) {
					return ret;
				}
			}
			return null;
		}

		/// <summary>
		/// Searches all active tagged objects in the scene, then filters them. The parent itself
		/// can match because IsChildOf includes it. An undefined tag makes Unity throw.
		/// </summary>
		public static Transform FindWithTag(this Transform parent, string tag)
		{
			GameObject[] gos = GameObject.FindGameObjectsWithTag(tag);
			for(int i=0; i<gos.Length; i++) {
				Transform tr = gos[i].transform;

				if(tr.IsChildOf(parent)) {
					return tr;
				}
			}
			return null;
		}

		public static Transform FindParentWithTag(this Transform self, string tag)
		{
			// Starts at self, so self counts as an ancestor.
			for(Transform ancestor=self; ancestor!=null; ancestor=ancestor.parent) {
				if(ancestor.tag == tag) {
					return ancestor;
				}
			}
			return null;
		}
	}

	public static class GOExt
	{
		public enum FIELD
		{
			NONE	= 0,
			X 		= (1 << 0),
			Y		= (1 << 1),
			XY		= (1 << 0) | (1 << 1),
			Z		= (1 << 2),
			XZ		= (1 << 0) | (1 << 2),
			YZ		= (1 << 1) | (1 << 2),
			XYZ		= (1 << 0) | (1 << 1) | (1 << 2),
		}
		// semantics: arg parameter cnt must be equal to field bit 1 count in 'f'
		private static int[] FIELDCNT =
		{
			0,
			1, 1, 2,
			1, 2, 2, 3,
		};

		/// <summary>
		/// returns the current existing component or creates one newly.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="go"></param>
		/// <returns></returns>
		public static T ForceGetComponent<T>(this GameObject go) where T: Component
		{
			T ret = go.GetComponent<T>();
			if (ret == null) {
				ret = go.AddComponent<T>();
			}
			return ret;
		}
		
		/// <summary>
		/// silently destroys any specified behaviour type attached to the game object
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="go"></param>
		public static void SilentDestroyComponent<T>(this GameObject go) where T: Component
		{
			T component = go.GetComponent<T>();
			if (component != null) {
				UnityEngine.Object.Destroy(component);
			}
		}

		/// <summary>
		/// will only affect effected fields in Vector3, gain & comprehensibility.
		///  e.g.: go.SetLocalPosition(GOExt.FIELD.XY, 1f, 2f);
		/// </summary>
		/// <param name="go"></param>
		/// <param name="f"></param>
		/// <param name="p"></param>
		public static void SetLocalPosition(this GameObject go, GOExt.FIELD f, params float[] p)
		{
			// Arguments are used in x, y, z order. For example, (XZ, 1f, 3f) sets x=1 and z=3 and
			// leaves y unchanged.
			Vector3 posSrc = go.transform.localPosition, posTarg = posSrc;
			int cnt = FIELDCNT[(uint)f];
			if (cnt == 0) {
				return;
			}
			Dbg.Assert(p.Length == cnt, "GOExt.SetLocalPosition: param cnt not fit: {0} != {1}", p.Length, cnt);
			int argIdx = 0;
			int fVal = (int)f;	// for bit comparison
			if ((fVal & 1) != 0) {
				posTarg.x = p[argIdx++];
			}
			if ((fVal & 2) != 0) {
				posTarg.y = p[argIdx++];
			}
			if ((fVal & 4) != 0) {
				posTarg.z = p[argIdx++];
			}
			// Writes only on an actual change, so an unchanged transform is not touched.
			if (posSrc != posTarg) {
				go.transform.localPosition = posTarg;
			}
		}
		public static void SetLocalScale(this GameObject go, GOExt.FIELD f, params float[] p)
		{
			Transform t = go.transform;
			Vector3 scaleSrc = t.localScale, scaleTarg = scaleSrc;
			int cnt = FIELDCNT[(uint)f];
			if (cnt == 0) {
				return;
			}
			Dbg.Assert(p.Length == cnt, "GOExt.SetLocalScale: param cnt not fit: {0} != {1}", p.Length, cnt);
			int argIdx = 0;
			int fVal = (int)f;	// for bit comparison
			if ((fVal & 1) != 0) {
				scaleTarg.x = p[argIdx++];
			}
			if ((fVal & 2) != 0) {
				scaleTarg.y = p[argIdx++];
			}
			if ((fVal & 4) != 0) {
				scaleTarg.z = p[argIdx++];
			}
			if (scaleTarg != scaleSrc) {
				go.transform.localScale = scaleTarg;
			}
		}
	}

	public static class ListExt
	{
		public static void AddMany<T>(this List<T> lst, params T[] objs)
		{
			for (int i = 0; i < objs.Length; i++) {
				lst.Add(objs[i]);
			}
		}

		/// <summary>
		/// extended Get(idx) method
		/// supports negative indexing: -1 for the last element.
		/// throw if params bogus.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="lst"></param>
		/// <param name="idx"></param>
		/// <returns></returns>
		public static T ExtGet<T>(this List<T> lst, int idx)
		{
			// -1 maps to Count-1 and -Count maps to 0. Anything lower fails the assertion.
			if (idx < 0) {
				idx += lst.Count;
			}
			Dbg.Assert(0 <= idx && idx < lst.Count, "ListExt.ExtGet: invalid idx: {0}, count: {1}", idx, lst.Count);
			return lst[idx];
		}
		/// <summary>
		/// returns true if @v presents in this array
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="arr"></param>
		/// <param name="v"></param>
		/// <returns></returns>
		public static bool Contains<T>(this T[] arr, T v)
		{
			for (int i = 0; i < arr.Length; i++) {
				if (v.Equals(arr[i])) {
					return true;
				}
			}
			return false;
		}
	}



	public static class BitArrayExt
	{
		/// <summary>
		/// An empty BitArray returns true for either value.
		/// </summary>
		public static bool IsAll(this BitArray arr, bool bVal)
		{
			for (int i = 0; i < arr.Count; i++) {
				if (bVal != arr.Get(i)) {
					return false;
				}
			}
			return true;
		}
	}
}

namespace Constants
{
	/// <summary>
	/// Each value must be a tag defined in the project. "MainCamera" is Unity's built-in tag.
	/// </summary>
	public class Tags
	{
		public const string Player				= "Player";
		public const string Enemy				= "Enemy";
		public const string	Weapon				= "Weapon";
		public const string GlobalScript		= "GlobalScript";
		public const string Terrain				= "Terrain";
		public const string MainCam				= "MainCamera";
		public const string UIRoot				= "UIRoot";
		public const string SceneObjs			= "SceneObjs";
		public const string LevelTrigger		= "LevelTrigger";
		public const string Shootable			= "Shootable";
		public const string ResetLight			= "ResetLight";
		public const string Checkpoint			= "Checkpoint";
		public const string Fader				= "Fader";
		public const string Device				= "Device";
		public const string ArmUI				= "ArmUI";
	}
}
