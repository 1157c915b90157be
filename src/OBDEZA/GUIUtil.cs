using UnityEngine;
using System.Collections.Generic;

namespace OBDEZA {
	public class GUIUtil {
		static Stack<Color>	sm_Colors = new Stack<Color>();

		/// <summary>
		/// Sets GUI.color until the matching PopGUIColor, which restores the one before.
		/// </summary>
		public static void PushGUIColor( Color c ) {
			sm_Colors.Push( GUI.color );
			GUI.color = c;
		}

		public static void PopGUIColor() {
			Dbg.Assert( sm_Colors.Count > 0, "GUIUtil.PopGUIColor: nothing pushed" );
			if ( sm_Colors.Count > 0 ) {
				GUI.color = sm_Colors.Pop();
			}
		}
	}
}
