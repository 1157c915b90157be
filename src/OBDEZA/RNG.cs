namespace OBDEZA {
	/// <summary>
	/// A small xorshift random number generator, seeded from the system time.
	/// </summary>
	public class RNG {
		uint	m_State;

		public RNG() {
			SetSeedFromSystemTime();
		}

		public void SetSeedFromSystemTime() {
			long ticks = System.DateTime.Now.Ticks;
			m_State = (uint)ticks ^ (uint)( ticks >> 32 );
			if ( m_State == 0 ) {
				m_State = 0x9E3779B9;	// xorshift must not start at 0
			}
		}

		public uint GetUint() {
			m_State ^= m_State << 13;
			m_State ^= m_State >> 17;
			m_State ^= m_State << 5;
			return m_State;
		}
	}
}
