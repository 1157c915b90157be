/*
 * Wraps MasterAudio calls for one-shot 3D sounds, stopping sounds, group volume and playlists. It
 * also keeps a cached footstep group whose replay interval follows movement speed. The group is
 * fetched in Start and again after each level load, so SetFootstepSpeed must not run before Start.
 * Playlist volume changes run as a single coroutine stored in m_VolJob, which a newer request
 * stops and replaces.
 */
using UnityEngine;
using System.Collections;

namespace OBDEZA {
	[System.Serializable]
	public class AudioUnit {
		public string	name;
		public AudioClip	clip;
	}

	public class AudioCtrl : Singleton<AudioCtrl> {
		public const float VolumeTransitTime = 0.5f;		// unit sec

		MasterAudioGroup	m_FootStepGroup;
		IEnumerator	m_VolJob;

		public override void Init ()
		{
			base.Init ();
		}

		// Use this for initialization
		void Start () {
			_GetFootstepGroup();
		}

		void OnLevelWasLoaded() {
			_GetFootstepGroup();
		}

		public override void Fini ()
		{
		}

		public void SetFootstepSpeed( float spd ) {
			// Higher speed gives shorter gaps. Speed 1 gives 0.5, speed 2 gives 0.3, speed 4 gives
			// 0.2, and anything faster stays clamped at 0.2. Speed 0 divides to +Infinity and
			// clamps to 0.5.
			m_FootStepGroup.minimumTimeBetween = Mathf.Clamp( 0.1f + 0.4f/spd, 0.2f, 0.5f);
		}

		public void PlayOneShot( string name ) {
			// we want to produce sound at the player position
			Transform tr = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerTr;
			PlayOneShot( name, tr.position );
		}
		public void PlayOneShot( string name, Vector3 pos ) {
			MasterAudio.PlaySound3DAtVector3AndForget( name, pos );
		}
		public void PlayOneShot( string name, Transform tr ) {
			MasterAudio.PlaySound3DAtTransformAndForget( name, tr );
		}
		public void PlayOneShotFollow( string name, Transform tr ) {
			MasterAudio.PlaySound3DFollowTransformAndForget( name, tr );
		}
		public void PlayOneShotFollow( string name, float delay, Transform tr ) {
			MasterAudio.PlaySound3DFollowTransformAndForget( name, tr, 1.0f, null, delay );
		}
		public void StopSound( string name ) {
			MasterAudio.StopAllOfSound(name);
		}
		public void StopSound( string name, Transform tr ) {
			MasterAudio.StopSoundGroupOfTransform( tr, name );
		}
		public void SetSoundGroupVolumeImmidiate( string name, float vol ) {
			MasterAudioGroup group = MasterAudio.GrabGroup( name );
			group.groupMasterVolume = vol;
		}

		public void SetPlaylistVolume( float vol, float transitTime = VolumeTransitTime ) {
			float curVol = MasterAudio.PlaylistMasterVolume;
			// Turns a duration into a rate: going from 0.2 to 1.0 over the default 0.5 s gives 0.8
			// / 0.5 = 1.6 volume per second.
			SetPlaylistVolumeSpd( vol, (Mathf.Abs(vol-curVol)/transitTime) );
		}
		public void SetPlaylistVolumeSpd( float vol, float spd ) {	// spd = # / sec
			if ( m_VolJob != null ) StopCoroutine( m_VolJob );	// the newest target wins
			m_VolJob = _Job_ChangeVol( vol, spd );
			StartCoroutine( m_VolJob );
		}

		public void ChagePlaylist( string listName ) {
			MasterAudio.ChangePlaylistByName( listName );
		}

		public void StartPlaylist() {
			MasterAudio.TriggerNextPlaylistClip();
		}

		public void FadePlaylist(float targetVol, float duration) {
			MasterAudio.FadePlaylistToVolume( targetVol, duration );
		}

		IEnumerator _Job_ChangeVol( float vol, float spd ) {
			// MoveTowards never overshoots, and the loop ends once the volume is within 0.01 of
			// the target, so it may finish up to 0.01 short.
			while ( Mathf.Abs(MasterAudio.PlaylistMasterVolume - vol) > 0.01f ) {
				MasterAudio.PlaylistMasterVolume = Mathf.MoveTowards( MasterAudio.PlaylistMasterVolume, vol, TimeMgr.RealScaledDeltaTime * spd );
				yield return 0;
			}
		}

		void _GetFootstepGroup() {
			m_FootStepGroup = MasterAudio.GrabGroup( Constants.Audios.Footstep1 );
			Dbg.Assert( m_FootStepGroup != null, "AudioCtrl._GetFootstepGroup: unexpected footstep group" );
		}
	}
}
