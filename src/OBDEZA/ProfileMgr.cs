/*
 * Keeps S_MAXDATACNT player profiles in PlayerPrefs. Each is stored under Constants.Save.SLOT plus
 * its index, as JSON turned into UTF-8 bytes and then Base64. LoadData fills every slot, using a
 * fresh profile where no key exists. It then records whether this is the first run and selects the
 * slot saved under DefaultData. Every save is wrapped in EvtBeforeSave and EvtAfterSave events on
 * the global event set.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

namespace OBDEZA {
	public class ProfileMgr : NonBehaviourSingleton<ProfileMgr> {
		public const int	S_MAXDATACNT = 3;
		public const string	NOTFIRSTTIME = "NotFirstTime";
		public const string	DefaultData = "DefaultData";

		List<UserProfile>	m_Profiles;
		/// <summary>
		/// This stays -1 until LoadData selects a slot, so CurrentData and SaveData() fail their
		/// asserts before Init.
		/// </summary>
		int					m_CurProfileIdx = -1;
		bool				m_bFirstTime = true;

		public override void Init () {
			LoadData();
		}

		public void CreateData ( int idx ) {
			Dbg.Assert( 0 <= idx && idx < S_MAXDATACNT, "ProfileMgr.CreateData: out-of-bound" );
			// Any existing profile is cleared first, so a created slot starts from default values
			// with only Valid set, and it is written out at once.
			if ( GetData(idx) != null ) {
				DeleteData(idx);
			}
			m_Profiles[idx].Valid = true;
			SaveData(idx);
		}

		public void DeleteData ( int idx ) {
			Dbg.Assert( 0 <= idx && idx < S_MAXDATACNT, "ProfileMgr.DeleteData: out-of-bound: {0}", idx );
			m_Profiles[idx].Clear();
			SaveData(idx);
		}

		public void LoadData () {
			m_Profiles = new List<UserProfile>();
			for ( int i = 0; i < S_MAXDATACNT; i++ ) {
				string key = _GenKey(i);
				UserProfile prof = null;
				if ( PlayerPrefs.HasKey( key ) ) {
					string es = PlayerPrefs.GetString( key );
					prof = _Str2Prof( es );
				}
				else {
					prof = new UserProfile();
				}
				m_Profiles.Add( prof );
			}

			// The first-run flag is settled before selection, and selection itself writes the
			// chosen index back to DefaultData.
			_UpdateFirstTimeRecord();
			_SelectDefaultUserData();
		}

		public void SaveData( int idx ) {
			Dbg.Assert( 0 <= idx && idx < S_MAXDATACNT, "ProfileMgr.SaveData: idx out-of-bound: {0}", idx);

			GlobalEventSet.Instance.FireEvent( EvtBeforeSave.Acquire() );

			UserProfile prof = GetData( idx );
			string es = _Prof2Str( prof );
			string key = _GenKey( idx );
			PlayerPrefs.SetString( key, es );

			GlobalEventSet.Instance.FireEvent( EvtAfterSave.Acquire() );
		}

		public void SaveData() {
			SaveData( m_CurProfileIdx );
		}

		public UserProfile GetData( int idx ) {
			Dbg.Assert( 0 <= idx && idx < m_Profiles.Count, "ProfileMgr.GetData: out-of-bound: " + idx );
			return m_Profiles[idx];
		}

		public void SelectData( int idx ) {
			Dbg.Assert( 0 <= idx && idx < m_Profiles.Count, "ProfileMgr.SelectData: out-of-bound: " + idx );
			m_CurProfileIdx = idx;
			_SetDefaultUserData( idx );
		}

		public UserProfile CurrentData {
			get {
				Dbg.Assert( m_CurProfileIdx >= 0, "ProfileMgr.CurrentData: the current data idx less than 0" );
				return GetData( m_CurProfileIdx );
			}
		}

		public int CurrentDataIdx {
			get { return m_CurProfileIdx; }
		}

		public bool FirstTime {
			get { return m_bFirstTime; }
		}

		void _SelectDefaultUserData() {
			int defaultIdx = -1;
			// A missing DefaultData key is created as 0, so the first slot is selected on a fresh
			// install.
			if ( !PlayerPrefs.HasKey( DefaultData ) ) {
				PlayerPrefs.SetInt( DefaultData, 0 );
			}
			defaultIdx = PlayerPrefs.GetInt( DefaultData );
			SelectData( defaultIdx );
		}

		void _UpdateFirstTimeRecord() {
			if ( PlayerPrefs.HasKey( NOTFIRSTTIME ) ) {
				m_bFirstTime = false;
			}
			else {
				PlayerPrefs.SetInt( NOTFIRSTTIME, 1 );
				m_bFirstTime = true;
			}
		}

		void _SetDefaultUserData( int idx ) {
			PlayerPrefs.SetInt( DefaultData, idx );
		}

		string _GenKey( int idx ) {
			return Constants.Save.SLOT + idx;
		}

		string _Prof2Str( UserProfile prof ) {
			// The profile is encoded as Base64 of UTF-8 JSON, and _Str2Prof undoes these steps in
			// reverse order.
			string s = Json.ToStr(prof);
			var bytes = Encoding.UTF8.GetBytes( s );
			return Misc.ToBase64(bytes);
		}

		UserProfile _Str2Prof( string es ) {
			var bytes = Misc.FromBase64( es );
			string s = Encoding.UTF8.GetString( bytes, 0, bytes.Length );
			var prof = Json.ToObj<UserProfile>( s );
			Dbg.Assert( prof != null, "ProfileMgr._Str2Prof: failed to convert encoded string to profile: {0}", es );
			return prof;
		}
	}

	/// <summary>
	/// Holds one slot's data. The high score is kept as two int halves, with a long cache where -1
	/// means not yet computed.
	/// </summary>
	public class UserProfile {
		public UserProfile() {
			Clear();
		}

		public bool Valid {
			get { return m_bValid; }
			set { m_bValid = value; }
		}

		public string Name {
			get { return m_name; }
			set { m_name = value; }
		}

		public int HighScoreLo {
			get { return m_HighScoreLo; }
			set { m_HighScoreLo = value; }
		}

		public int HighScoreHi {
			get { return m_HighScoreHi; }
			set { m_HighScoreHi = value; }
		}

		public string CurrentLevel {
			get { return m_CurrentLevel; }
			set { m_CurrentLevel = value; }
		}

		public void Clear () {
			m_bValid = false;
			m_name = null;
			m_HighScoreLo = m_HighScoreHi = 0;
			m_HighScore = -1;
			m_CurrentLevel = Constants.Level.StartLevel;
		}

		public long GetHighScore() {
			if ( m_HighScore < 0 ) {
				// The low half is cast to uint so it is not sign-extended: Hi 1 and Lo -1 give
				// 4294967296 + 4294967295 = 8589934591.
				m_HighScore = ((long)m_HighScoreHi << 32) + (uint)m_HighScoreLo;
			}
			return m_HighScore;
		}

		public void SetHighScore( long val ) {
			m_HighScore = val;
			m_HighScoreLo = (int)val;
			// Splitting 8589934591 back gives Lo -1 from the truncated low 32 bits and Hi 1 from
			// the arithmetic shift.
			m_HighScoreHi = (int)( val >> 32 );
		}

		bool	m_bValid;

		string	m_name;
		int		m_HighScoreLo;
		int		m_HighScoreHi;

		long	m_HighScore = -1;
		string	m_CurrentLevel = Constants.Level.StartLevel;
	}
}
