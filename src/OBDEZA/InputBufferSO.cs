/*
 * Asset listing the input sequences of each kind that InputCtrl registers into an InputBuffer.
 */
using UnityEngine;

namespace OBDEZA
{
	public class InputBufferSO : ScriptableObject
	{
		public OneClickInputSeq[] m_OneClickSeqs;
		public OneClickHoldInputSeq[] m_OneClickHoldSeqs;
		public DoubleClickInputSeq[] m_DoubleClickSeqs;
		public DoubleClickHoldInputSeq[] m_DoubleClickHoldSeqs;
	}
}
