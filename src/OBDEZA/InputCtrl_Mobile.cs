namespace OBDEZA
{
	public partial class InputCtrl
	{
		static readonly string[] sm_MobileBoolActs = { ACT_LINK, ACT_UNLINK, ACT_LINKEFFECT1, ACT_LINKEFFECT2, ACT_RUNNING, ACT_JUMP };

		// on mobile each bool action is the input sequence of the same name
		void _Update_Mobile()
		{
			for( int i = 0; i < sm_MobileBoolActs.Length; i++ )
				m_BoolMap[sm_MobileBoolActs[i]] = m_InputBuffer.CheckInputSeq( sm_MobileBoolActs[i] );
		}
	}
}
