using System;
using UnityEngine;

namespace OBDEZA {
	public class Misc {
		/// <summary>
		/// Number of 0 bits below the lowest 1 bit: 8 (0b1000) gives 3; 0 gives 32.
		/// </summary>
		public static int CountZeroOnRight( uint v ) {
			if ( v == 0 ) {
				return 32;
			}
			int cnt = 0;
			while ( ( v & 1 ) == 0 ) {
				v >>= 1;
				cnt++;
			}
			return cnt;
		}

		public static string ToBase64( byte[] bytes ) {
			return Convert.ToBase64String( bytes );
		}

		public static byte[] FromBase64( string str ) {
			return Convert.FromBase64String( str );
		}

		/// <summary>
		/// Puts child under parent. With inheritTransform the child's local position, rotation and
		/// scale are kept, so it is placed relative to the parent; else its world pose is kept.
		/// </summary>
		public static void AddChild( Transform parent, GameObject child, bool inheritTransform = false ) {
			Transform tr = child.transform;
			Vector3 pos = tr.localPosition;
			Quaternion rot = tr.localRotation;
			Vector3 scale = tr.localScale;
			tr.parent = parent;
			if ( inheritTransform ) {
				tr.localPosition = pos;
				tr.localRotation = rot;
				tr.localScale = scale;
			}
		}

		public static void AddChild( GameObject parent, GameObject child, bool inheritTransform = false ) {
			AddChild( parent.transform, child, inheritTransform );
		}
	}
}
