namespace OBDEZA {
	/// <summary>
	/// Which axis points along the look direction (first letter) and which follows the reference
	/// direction (second letter), for QUtil.LookAt.
	/// </summary>
	public enum LookAtMtd {
		XY,
		XZ,
		YX,
		YZ,
		ZX,
		ZY,
	}
}
