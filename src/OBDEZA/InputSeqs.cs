/*
 * Four serializable detectors turn one button's held state into a gesture result. Each is polled
 * once per OnUpdate through the InputBuffer stored in IB and timed with
 * TimeMgr.RealScaledDeltaTime. The click and double-click kinds report Completed for a single
 * update when the gesture ends on a release. The two hold kinds keep Completed true while the
 * final press is held past its limit. m_vrButton names an Input Manager button or a custom flag,
 * as m_IsCustomButton selects.
 */
using UnityEngine;

namespace OBDEZA
{
	/// <summary>
	/// Detects press, release, then press and hold: the first press and the gap must each end
	/// within TimeLimit seconds, and the second press must then be held beyond it.
	/// </summary>
	[System.Serializable]
	public class DoubleClickHoldInputSeq : InputSeq
	{
		public enum State
		{
			/// <summary>
			/// 注意: 当持有属性值超过TimeLimit时, 会回到初始的NoInput.
			/// 但是m_Time在回到NoInput之后并不归零.
			/// 新的序列Seq的第一个KeyDown将m_Time归零.
			/// </summary>
			NoInput,
			KeyDown1,
			KeyUp1,
			KeyDown2
		}

		public string SeqName
		{
			get { return m_SeqName; }
		}

		public float TimeLimit
		{
			get { return m_TimeLimit; }
			set { m_TimeLimit = value; }
		}
		
		public InputBuffer IB
		{
			get { return m_IB; }
			set { m_IB = value; }
		}

		public bool Completed
		{
			get { return m_Completed; }
		}

		public void OnUpdate()
		{
			switch( m_State )
			{
			case State.NoInput:
				if( m_IB.GetRawState( m_vrButton, m_IsCustomButton ) )
				{
					m_Time = 0f;
					m_State = State.KeyDown1;
				}
				break;
			case State.KeyDown1:
				if( m_IB.GetRawState( m_vrButton, m_IsCustomButton ) )
				{
					m_Time += TimeMgr.RealScaledDeltaTime;
					if( m_Time > m_TimeLimit )
						m_State = State.NoInput;
				}
				else
				{
					m_State = State.KeyUp1;
					m_Time = 0f;
				}
				break;
			case State.KeyUp1:
				if( m_IB.GetRawState( m_vrButton, m_IsCustomButton ) )
				{
					m_Time = 0f;
					m_State = State.KeyDown2;
				}
				else
				{
					m_Time += TimeMgr.RealScaledDeltaTime;
					if( m_Time > m_TimeLimit )
					{
						m_State = State.NoInput;
						m_Time = 0f;
					}
				}
				break;
			case State.KeyDown2:
				if( m_IB.GetRawState( m_vrButton, m_IsCustomButton ) )
				{
					m_Time += TimeMgr.RealScaledDeltaTime;
					// The state stays KeyDown2, so Completed remains true on every update while
					// the button is held, and only the release below clears it.
					if( m_Time > m_TimeLimit )
						m_Completed = true;
				}
				else
				{
					m_State = State.NoInput;
					m_Time = 0f;
					m_Completed = false;
				}
				break;
			default:
				Dbg.LogErr( "DoubleClickHoldInputSeq.OnUpdate: unexpected state : {0}", m_State );
				break;
			}
		}

		public string m_SeqName;
		public string m_vrButton;
		public bool m_IsCustomButton;
		public float m_TimeLimit = 0.2f;

		bool m_Completed;
		float m_Time;
		State m_State;
		InputBuffer m_IB;
	}

	/// <summary>
	/// Detects two taps, each phase within TimeLimit. With the 0.2 s default and updates 0.05 s
	/// apart, a 0.15 s press, a 0.1 s gap and a second press released after 0.05 s set Completed on
	/// that release update.
	/// </summary>
	[System.Serializable]
	public class DoubleClickInputSeq : InputSeq
	{
		public enum State
		{
			/// <summary>
			/// 注意: 当持有属性值超过TimeLimit时, 会回到初始的NoInput.
			/// 但是m_Time在回到NoInput之后并不归零.
			/// 新的序列Seq的第一个KeyDown将m_Time归零.
			/// </summary>
			NoInput,
			KeyDown1,
			KeyUp1,
			KeyDown2,
		}

		public string SeqName
		{
			get { return m_SeqName; }
		}

		public float TimeLimit
		{
			get { return m_TimeLimit; }
			set { m_TimeLimit = value; }
		}
		
		public InputBuffer IB
		{
			get { return m_IB; }
			set { m_IB = value; }
		}

		public bool Completed
		{
			get { return m_Completed; } 
		}

		public void OnUpdate()
		{
			// Cleared at the start of every update, so a completion is visible only until the next
			// call after the second release.
			m_Completed = false;
			switch( m_State )
			{
			case State.NoInput:
				if( m_IB.GetRawState( m_vrButton, m_IsCustomButton ) )
				{
					m_Time = 0f;
					m_State = State.KeyDown1;
				}
				break;
			case State.KeyDown1:
				if( m_IB.GetRawState( m_vrButton, m_IsCustomButton ) )
				{
					m_Time += TimeMgr.RealScaledDeltaTime;
					if( m_Time > m_TimeLimit )
						m_State = State.NoInput;
				}
				else
				{
					m_State = State.KeyUp1;
					m_Time = 0f;
				}
				break;
			case State.KeyUp1:
				if( m_IB.GetRawState( m_vrButton, m_IsCustomButton ) )
				{
					m_Time = 0f;
					m_State = State.KeyDown2;
				}
				else
				{
					m_Time += TimeMgr.RealScaledDeltaTime;
					if( m_Time > m_TimeLimit )
					{
						m_State = State.NoInput;
						m_Time = 0f;
					}
				}
				break;
			case State.KeyDown2:
				if( m_IB.GetRawState( m_vrButton, m_IsCustomButton ) )
				{
					m_Time += TimeMgr.RealScaledDeltaTime;
					// Holding the second press too long abandons the gesture; if the button is
					// still down on the next update, NoInput treats it as a new first press.
					if( m_Time > m_TimeLimit )
						m_State = State.NoInput;
				}
				else
				{
					m_State = State.NoInput;
					m_Time = 0f;
					m_Completed = true;
				}
				break;
			default:
				Dbg.LogErr( "DoubleClickInputSeq.OnUpdate: unexpected state : {0}", m_State );
				break;
			}
		}

		public string m_SeqName;
		public string m_vrButton;
		public bool m_IsCustomButton;
		public float m_TimeLimit = 0.2f;

		bool m_Completed;
		float m_Time;
		State m_State;
		InputBuffer m_IB;
	}

	/// <summary>
	/// Completes once one continuous press lasts longer than MinHoldTimeLen, and stays completed
	/// until release; with 0.3 s and updates 0.04 s apart, it completes on the eighth held update,
	/// at about 0.32 s.
	/// </summary>
	[System.Serializable]
	public class OneClickHoldInputSeq : InputSeq
	{
		public string SeqName
		{
			get { return m_SeqName; }
		}

		public float MinHoldTimeLen
		{
			get { return m_MinHoldTimeLen; }
			set { m_MinHoldTimeLen = value; }
		}

		public InputBuffer IB
		{
			get { return m_IB; }
			set { m_IB = value; }
		}

		public bool Completed
		{
			get { return m_Completed; }
		}

		public void OnUpdate()
		{
			if( m_IB.GetRawState( m_vrButton, m_IsCustomButton ) )
			{
				m_ButtonDownDuration += TimeMgr.RealScaledDeltaTime;
				if( m_ButtonDownDuration > m_MinHoldTimeLen ) m_Completed = true;
			}
			else
			{
				m_Completed = false;
				m_ButtonDownDuration = 0f;
			}
		}

		public string m_SeqName;
		public string m_vrButton;
		public bool m_IsCustomButton;
		public float m_MinHoldTimeLen = 0.3f;

		bool m_Completed;
		float m_ButtonDownDuration;
		InputBuffer m_IB;
	}

	[System.Serializable]
	public class OneClickInputSeq : InputSeq
	{
		public string SeqName
		{
			get { return m_SeqName; }
		}

		public float MaxHoldTimeLen
		{
			set { m_MaxHoldTimeLen = value; }
			get { return m_MaxHoldTimeLen; }
		}

		public InputBuffer IB
		{
			get { return m_IB; }
			set { m_IB = value; }
		}

		public bool Completed
		{
			get { return m_Completed; }
		}

		public void OnUpdate()
		{
			// Clearing first limits a completion to the span from its release update to the next
			// call.
			if( m_Completed ) m_Completed = false;
			if( m_IB.GetRawState( m_vrButton, m_IsCustomButton ) )
			{
				m_ButtonDownDuration += TimeMgr.RealScaledDeltaTime;
			}
			else
			{
				// Completion needs a press time strictly between FIXED_FRAME_INTERVAL and
				// MaxHoldTimeLen; with the 0.2 s default a 0.25 s press completes nothing, and the
				// duration resets either way.
				if( m_ButtonDownDuration > Constants.Setting.FIXED_FRAME_INTERVAL && m_ButtonDownDuration < m_MaxHoldTimeLen )
					m_Completed = true;
				m_ButtonDownDuration = 0f;
			}
		}

		public string m_SeqName;
		public string m_vrButton;
		public bool m_IsCustomButton;
		public float m_MaxHoldTimeLen = 0.2f;

		bool m_Completed;
		float m_ButtonDownDuration;
		InputBuffer m_IB;
	}
}
