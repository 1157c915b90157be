/*
 * Answers whether a button is held, from the keyboard, the mouse, Input Manager buttons or custom
 * flags set by code. It also owns the named input sequences that poll it. OnRFUpdate advances
 * every registered sequence once, and OnLateUpdate clears all custom flags, so a flag set by code
 * stays visible until the next late update.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OBDEZA
{
	public class InputBuffer
	{
		/// <summary>
		/// Left, Right and Middle take the values 0, 1 and 2, the indices Input.GetMouseButton
		/// expects.
		/// </summary>
		public enum MBtn
		{
			INVALID = -1,
			Left,
			Right,
			Middle
		}

		public bool GetRawState( KeyCode kc )
		{
			return Input.GetKey( kc );
		}

		public bool GetRawState( MBtn mbtn )
		{
			return Input.GetMouseButton( (int)mbtn );
		}

		public bool GetRawState( string virtualBtn, bool isCustomBtn )
		{
			if( isCustomBtn ) return GetCustomInputRawState( virtualBtn );
			else return Input.GetButton( virtualBtn );
		}

		public bool GetCustomInputRawState( string customElem )
		{
			// The dictionary indexer throws KeyNotFoundException for a name not already present,
			// both here and in the setter below.
			return m_CustomInputDict[customElem].m_Active;
		}

		public void SetCustomInputRawState( string customElem, bool value = true )
		{
			m_CustomInputDict[customElem].m_Active = value;
		}

		public void OnRFUpdate()
		{
			var enumerator = m_InputSeqs.GetEnumerator();
			while( enumerator.MoveNext() )
			{
				var seq = enumerator.Current.Value;
				seq.OnUpdate();
			}
		}

		public void OnLateUpdate()
		{
			var enumerator = m_CustomInputDict.GetEnumerator();
			while( enumerator.MoveNext() )
			{
				enumerator.Current.Value.m_Active = false;
			}
		}

		public InputSeq GetInputSeq( string id )
		{
			InputSeq seq;
			if( m_InputSeqs.TryGetValue( id, out seq ) )	return seq;
			Dbg.LogErr( "InputBuffer.GetInputSeq: failed to get inputSeq: {0}", id );
			return null;
		}

		public void SetInputSeq( InputSeq seq )
		{
			string id = seq.SeqName;
			Dbg.Assert( !m_InputSeqs.ContainsKey( id ), "InputBuffer.SetInputSeq: the InputSeq Id \"{0}\" is occupied", id );
			m_InputSeqs[id] = seq;
			// This back-reference is how the sequence reaches GetRawState in its OnUpdate, so a
			// sequence must be registered here before it is updated.
			seq.IB = this;
		}

		public bool CheckInputSeq( string id )
		{
			InputSeq seq;
			if( m_InputSeqs.TryGetValue( id, out seq ) )
				return seq.Completed;
			Dbg.LogErr( "InputBuffer.CheckInputSeq: failed to get inputSeq: {0}", id );
			return false;
		}

		Dictionary< string, CustomInputValue > m_CustomInputDict = new Dictionary<string, CustomInputValue>();

		Dictionary< string, InputSeq > m_InputSeqs = new Dictionary<string, InputSeq>();
	}

	public class CustomInputValue
	{
		public bool m_Active;
	}
}
