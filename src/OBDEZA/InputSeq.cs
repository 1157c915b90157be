namespace OBDEZA {
	/// <summary>
	/// An input sequence kept by an InputBuffer under SeqName; OnUpdate runs once per real frame
	/// and Completed tells whether the sequence has been entered.
	/// </summary>
	public interface InputSeq {
		string		SeqName { get; }
		InputBuffer	IB { get; set; }
		bool		Completed { get; }
		void		OnUpdate();
	}
}
