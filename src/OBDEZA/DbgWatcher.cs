using UnityEngine;
using System.Collections.Generic;

namespace OBDEZA {
	/// <summary>
	/// Watched debug values: AddEntry keeps the latest value per key (in first-added order),
	/// OnGUI draws them as labels.
	/// </summary>
	public class DbgWatcher {
		static List<string>					sm_Keys = new List<string>();
		static Dictionary<string, string>	sm_Entries = new Dictionary<string, string>();

		public static void AddEntry( string key, string value ) {
			if ( !sm_Entries.ContainsKey( key ) ) {
				sm_Keys.Add( key );
			}
			sm_Entries[key] = value;
		}

		public static void OnGUI( GUISkin skin ) {
			GUISkin oldSkin = GUI.skin;
			if ( skin != null ) {
				GUI.skin = skin;
			}
			for ( int i = 0; i < sm_Keys.Count; i++ ) {
				string key = sm_Keys[i];
				GUI.Label( new Rect( 10, 10 + i * 20, 600, 20 ), key + " " + sm_Entries[key] );
			}
			GUI.skin = oldSkin;
		}
	}
}
