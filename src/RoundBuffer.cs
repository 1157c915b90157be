/// <summary>
/// A fixed-size ring: PushBack appends, and once full it overwrites the oldest entry.
/// Get(0) is the oldest kept entry, Get(Count - 1) the newest.
/// </summary>
public class RoundBuffer<T> {
	T[]		m_Buf;
	int		m_Start;
	int		m_Count;

	public RoundBuffer( int size ) {
		m_Buf = new T[size];
	}

	public int Count {
		get { return m_Count; }
	}

	public T Get( int idx ) {
		Dbg.Assert( 0 <= idx && idx < m_Count, "RoundBuffer.Get: idx out of range: {0}, count: {1}", idx, m_Count );
		return m_Buf[( m_Start + idx ) % m_Buf.Length];
	}

	public void PushBack( T v ) {
		if ( m_Buf.Length == 0 ) {
			return;
		}
		if ( m_Count < m_Buf.Length ) {
			m_Buf[( m_Start + m_Count ) % m_Buf.Length] = v;
			m_Count++;
		}
		else {
			m_Buf[m_Start] = v;
			m_Start = ( m_Start + 1 ) % m_Buf.Length;
		}
	}
}
