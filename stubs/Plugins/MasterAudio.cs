// Stand-in for the audio middleware's MasterAudio and MasterAudioGroup: a plain sound device that prints each
// play and each stop of a playing sound as one line through Host.Print and keeps the group settings and playlist
// values it is given. Clips have no length here: a sound plays until it is stopped.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MasterAudioGroup
{
	public string name;
	public float minimumTimeBetween = 0f;	// a play sooner than this after the last one is dropped
	public float groupMasterVolume = 1f;
	internal float m_LastPlayTime = float.NegativeInfinity;
	internal readonly List<Transform> m_Voices = new List<Transform>();	// one per sound playing (null: at a point)
}

public static class MasterAudio
{
	static readonly Dictionary<string, MasterAudioGroup> s_Groups = new Dictionary<string, MasterAudioGroup>();

	public static float PlaylistMasterVolume = 1f;
	public static string PlaylistName = string.Empty;

	public static MasterAudioGroup GrabGroup(string name)
	{
		MasterAudioGroup g;
		if (!s_Groups.TryGetValue(name, out g))
		{
			g = new MasterAudioGroup { name = name };
			s_Groups[name] = g;
		}
		return g;
	}

	public static void PlaySound3DAtVector3AndForget(string name, Vector3 pos)
	{
		_Play(name, "at " + pos);
	}

	public static void PlaySound3DAtTransformAndForget(string name, Transform tr)
	{
		_Play(name, "at " + tr.name + " " + tr.position, tr);
	}

	public static void PlaySound3DFollowTransformAndForget(string name, Transform tr, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
	{
		_Play(name, "follows " + tr.name + (delaySoundTime > 0f ? " delay " + delaySoundTime.ToString(CultureInfo.InvariantCulture) : ""), tr);
	}

	public static void StopAllOfSound(string name)
	{
		List<Transform> voices = _Voices(name);
		if (voices.Count == 0) return;
		voices.Clear();
		Host.Print("sound stop " + name);
	}

	public static void StopSoundGroupOfTransform(Transform tr, string name)
	{
		if (_Voices(name).RemoveAll(v => (object)v == tr) == 0) return;
		Host.Print("sound stop " + name + " on " + tr.name);
	}

	public static void ChangePlaylistByName(string name)
	{
		PlaylistName = name;
		Host.Print("playlist " + name);
	}

	public static void TriggerNextPlaylistClip()
	{
		Host.Print("playlist next " + PlaylistName);
	}

	public static void FadePlaylistToVolume(float targetVolume, float fadeTime)
	{
		Host.Print(string.Format(CultureInfo.InvariantCulture, "playlist fade {0} over {1}", targetVolume, fadeTime));
	}

	// the voices of a sound; none after the clock went back (a new scene host)
	static List<Transform> _Voices(string name)
	{
		MasterAudioGroup g = GrabGroup(name);
		if (Time.time < g.m_LastPlayTime) g.m_Voices.Clear();
		return g.m_Voices;
	}

	static void _Play(string name, string where, Transform tr = null)
	{
		MasterAudioGroup g = GrabGroup(name);
		float now = Time.time;
		// a clock that went back (a new scene host) lets the sound play
		if (now >= g.m_LastPlayTime && now - g.m_LastPlayTime < g.minimumTimeBetween) return;
		_Voices(name).Add(tr);
		g.m_LastPlayTime = now;
		Host.Print("sound " + name + " " + where);
	}
}
