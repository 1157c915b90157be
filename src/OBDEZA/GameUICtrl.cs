/*
 * Loads the two cursor textures from ResMgr by name during Init and exposes them. Init resets the
 * UI references before loading resources. A helper finds a UILabel under the UI root by transform
 * path.
 */
using UnityEngine;

namespace OBDEZA
{
	public class GameUICtrl : NonBehaviourSingleton<GameUICtrl>
	{
		public const string Cursor = "Cursor";
		public const string NoWeaponCursor = "Cursor0";

		public override void Init()
		{
			base.Init();
			_ResetUIReferences();
			_LoadRes();
		}

		public override void Fini()
		{
			base.Fini();
		}

		public Texture2D CursorTex
		{
			get { return m_Cursor; }
		}

		public Texture2D Cursor0
		{
			get { return m_Cursor0; }
		}

		public void OnRFUpdate()
		{
		}

		void _ResetUIReferences()
		{
		}

		/// <summary>
		/// Resolves trPath relative to m_UIRoot with Transform.Find, then writes that child's
		/// UILabel into the ref argument; Dbg.Assert reports each failed lookup.
		/// </summary>
		void _FindLabelRef( ref UILabel uiLabel, string trPath )
		{
			Transform uiTr = m_UIRoot.Find( trPath );
			Dbg.Assert( uiTr != null, "GameUICtrl._FindLabelRef: failed to find {0}", trPath );

			uiLabel = uiTr.GetComponent<UILabel>();
			Dbg.Assert( uiLabel != null, "GameUICtrl._FindLabelRef: no UILabel found on {0}", uiTr.name );
		}

		#region Resource Loading

		void _LoadRes()
		{
			ResMgr.Res res = NonBehaviourSingleton<ResMgr>.Instance.GetRes( Cursor );
			Dbg.Assert( res.Valid, "GameUICtrl._LoadRes: failed to load cursor texture" );
			// The as cast yields null when the loaded resource is some other type, which this
			// assert reports apart from a failed load.
			m_Cursor = res.m_Resource as Texture2D;
			Dbg.Assert( m_Cursor != null, "GameUICtrl._LoadRes: the cursor texture is not Texture2D" );

			ResMgr.Res res0 = NonBehaviourSingleton<ResMgr>.Instance.GetRes( NoWeaponCursor );
			Dbg.Assert( res0.Valid, "GameUICtrl._LoadRes: failed to load noWeaponCursor texture" );
			m_Cursor0 = res0.m_Resource as Texture2D;
			Dbg.Assert( m_Cursor0 != null, "GameUICtrl._LoadRes: the noWeaponCursor texture is not texture2D" );
		}

		#endregion

		#region Members

		Transform m_UIRoot;
		Texture2D m_Cursor;
		Texture2D m_Cursor0; // cursor if the player has no weapon

		#endregion
	}
}
