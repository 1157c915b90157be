/*
 * Turns device input into named actions held in three dictionaries (bool, float and Vector2
 * values), read and written through static methods on the singleton. Init picks the input
 * category, loads the matching InputBufferSO, registers its sequences and seeds the action maps.
 * Each OnRFUpdate resets the actions, advances the buffer's sequences, then refills the actions
 * from the current platform; OnLateUpdate clears the buffer's custom flags. A name works only if
 * it is already a key, so a new action must be added in _ActionMapReset.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OBDEZA
{
	public partial class InputCtrl : NonBehaviourSingleton<InputCtrl>
	{
		public const string ACT_FORWARD = "ForwardMov";
		public const string ACT_HORIZONTAL = "HorizontalMov";

		public const string ACT_LINK = "Link";
		public const string ACT_UNLINK = "Unlink";

		public const string ACT_JUMP = "Jump";
		public const string ACT_RUNNING = "Running";

		public const string ACT_LINKEFFECT1 = "LinkEffect1";
		public const string ACT_LINKEFFECT2 = "LinkEffect2";

		public const string ACT_CAM_XROT = "XRotate";
		public const string ACT_CAM_YROT = "YRotate";

		public override void Init()
		{
			base.Init();

			_PlatformDependentInit();
			// The reset creates every action key; without it, SetBool and SetValue1 would reject
			// all names until the first OnRFUpdate.
			_ActionMapReset();
		}

		public override void Fini()
		{
			base.Fini();
		}

		public Constants.InputCategory GetInputCategory()
		{
			return m_InputCategory;
		}

		public void OnRFUpdate()
		{
			// Because the reset runs first, a value stored with a setter between updates lasts
			// only until this call, and any action the platform update does not write falls back
			// to 0 or false.
			_ActionMapReset();

			m_InputBuffer.OnRFUpdate();

			switch( m_InputCategory )
			{
			case Constants.InputCategory.PC:
				_Update_PC();
				break;
			case Constants.InputCategory.Mobile:
				_Update_Mobile();
				break;
			default:
				Dbg.LogErr( "InputCtrl.OnRFUpdate: Unexpected input category: {0}", m_InputCategory );
				break;
			}
		}

		public void OnLateUpdate()
		{
			m_InputBuffer.OnLateUpdate();
		}

		public static bool GetBool( string action )
		{
			var ic = NonBehaviourSingleton<InputCtrl>.Instance;
			bool val = false;
			// An unknown action logs an error and returns false instead of throwing; GetFloat and
			// GetValue2 do the same, returning 0 and Vector2.zero.
			if( ic.m_BoolMap.TryGetValue( action, out val ) )	return val;
			Dbg.LogErr( "InputCtrl.GetBool: unknown action: {0}", action );
			return false;
		}

		public static void SetBool( string action, bool val )
		{
			var ic = NonBehaviourSingleton<InputCtrl>.Instance;
			// Setters only overwrite existing keys and never add one; an unknown name logs an
			// error and leaves the map unchanged.
			if( !ic.m_BoolMap.ContainsKey( action ) )
			{
				Dbg.LogErr( "InputCtrl.SetBool: unknown action: {0}", action );
				return;
			}
			ic.m_BoolMap[action] = val;
		}

		public static float GetFloat( string action )
		{
			var ic = NonBehaviourSingleton<InputCtrl>.Instance;
			float val;
			if( ic.m_V1Map.TryGetValue( action, out val ) )	return val;
			Dbg.LogErr( "InputCtrl.GetFloat: unknown action: {0}", action );
			return 0f;
		}

		public static void SetValue1( string action, float val )
		{
			var ic = NonBehaviourSingleton<InputCtrl>.Instance;
			if( !ic.m_V1Map.ContainsKey( action ) )
			{
				Dbg.LogErr( "InputCtrl.SetValue1: unknown action: {0}", action );
				return;
			}
			ic.m_V1Map[action] = val;
		}

		public static Vector2 GetValue2( string action )
		{
			var ic = NonBehaviourSingleton<InputCtrl>.Instance;
			Vector2 val;
			if( ic.m_V2Map.TryGetValue( action, out val ) )	return val;
			Dbg.LogErr( "InputCtrl.GetValue2: unknown action: {0}", action );
			return Vector2.zero;
		}

		public static void SetValue2( string action, Vector2 val )
		{
			var ic = NonBehaviourSingleton<InputCtrl>.Instance;
			if( !ic.m_V2Map.ContainsKey( action ) )
			{
				Dbg.LogErr( "InputCtrl.SetValue2: unknown action: {0}", action );
				return;
			}
			ic.m_V2Map[action] = val;
		}
		
		void _PlatformDependentInit()
		{
			m_InputCategory = Constants.InputCategory.PC;
			m_InputBuffer = new InputBuffer();

			InputBufferSO ibso = null;
			// The category assigned above chooses which resource is loaded; an unexpected value
			// leaves ibso null, which _InitInputBuffer asserts against.
			switch( m_InputCategory )
			{
			case Constants.InputCategory.PC:
				ResMgr.Res pcRes = NonBehaviourSingleton<ResMgr>.Instance.GetRes( "PCInput" );
				Dbg.Assert( pcRes.Valid, "InputCtrl._PlatformDependentInit: failed to load resource: PCInput" );
				ibso = pcRes.m_Resource as InputBufferSO;
				break;
			case Constants.InputCategory.Mobile:
				ResMgr.Res mobileRes = NonBehaviourSingleton<ResMgr>.Instance.GetRes( "MobileInput" );
				Dbg.Assert( mobileRes.Valid, "InputCtrl._PlatformDependentInit: failed to load resource: MobileInput" );
				ibso = mobileRes.m_Resource as InputBufferSO;
				break;
			default:
				Dbg.LogErr( "InputCtrl._PlatformDependentInit: unexpected type: {0}", m_InputCategory );
				break;
			}

			_InitInputBuffer( ibso );
		}

		void _InitInputBuffer( InputBufferSO ibso )
		{
			Dbg.Assert( ibso != null, "InputCtrl._InitInputBuffer: the InputBufferSO loaded is not InputBufferSO !?" );

			// All four arrays share one name space in the buffer, so a SeqName repeated across
			// kinds trips the uniqueness assert in SetInputSeq.
			for( int i = 0; i < ibso.m_OneClickSeqs.Length; i++ )
				m_InputBuffer.SetInputSeq( ibso.m_OneClickSeqs[i] );
			for( int i = 0; i < ibso.m_OneClickHoldSeqs.Length; i++ )
				m_InputBuffer.SetInputSeq( ibso.m_OneClickHoldSeqs[i] );
			for( int i = 0; i < ibso.m_DoubleClickSeqs.Length; i++ )
				m_InputBuffer.SetInputSeq( ibso.m_DoubleClickSeqs[i] );
			for( int i = 0; i < ibso.m_DoubleClickHoldSeqs.Length; i++ )
				m_InputBuffer.SetInputSeq( ibso.m_DoubleClickHoldSeqs[i] );
		}
		
		/// <summary>
		/// These assignments also create the keys, so the valid bool and float action names are
		/// exactly the ones written here.
		/// </summary>
		void _ActionMapReset()
		{
			m_V1Map[ACT_FORWARD] = 0;
			m_V1Map[ACT_HORIZONTAL] = 0;
			m_V1Map[ACT_CAM_XROT] = 0;
			m_V1Map[ACT_CAM_YROT] = 0;

			m_BoolMap[ACT_UNLINK] = m_BoolMap[ACT_LINK] = false;
			m_BoolMap[ACT_LINKEFFECT1] = m_BoolMap[ACT_LINKEFFECT2] = false;
			m_BoolMap[ACT_JUMP] = m_BoolMap[ACT_RUNNING] = false;
		}

		void _Update_PC()
		{
			// Mouse button 0 is left and 1 is right; both report held state each update, not
			// single presses.
			m_BoolMap[ACT_LINK] = Input.GetMouseButton( 0 );
			m_BoolMap[ACT_UNLINK] = Input.GetMouseButton( 1 );

			m_BoolMap[ACT_LINKEFFECT1] = Input.GetKey( KeyCode.W );
			m_BoolMap[ACT_LINKEFFECT2] = Input.GetKey( KeyCode.S );

			m_BoolMap[ACT_RUNNING] = Input.GetKey( KeyCode.LeftShift );
			m_BoolMap[ACT_JUMP] = Input.GetKey( KeyCode.Space );

			m_V1Map[ACT_FORWARD] = Input.GetAxis( "Vertical" );
			m_V1Map[ACT_HORIZONTAL] = Input.GetAxis( "Horizontal" );
			// Mouse Y is negated so that moving the mouse up gives a negative X rotation, which in
			// Unity tilts the view upward.
			m_V1Map[ACT_CAM_XROT] = -Input.GetAxis( "Mouse Y" );
			m_V1Map[ACT_CAM_YROT] = Input.GetAxis( "Mouse X" );
		}

		Constants.InputCategory m_InputCategory;
		InputBuffer m_InputBuffer;

		Dictionary< string, bool > m_BoolMap = new Dictionary<string, bool>();
		Dictionary< string, float > m_V1Map = new Dictionary<string, float>();
		Dictionary< string, Vector2 > m_V2Map = new Dictionary<string, Vector2>();
	}
}
