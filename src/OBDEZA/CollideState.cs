namespace OBDEZA {
	/// <summary>
	/// The phase of a contact as the trigger messages report it; End when there is none.
	/// </summary>
	public enum CollideState {
		Enter,
		Stay,
		Exit,
		End,
	}
}
