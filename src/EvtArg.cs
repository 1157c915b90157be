using UnityEngine;
using System;

[Serializable]
public abstract class EvtArg {
	public abstract string 	Name { get; } 	// the name is not supposed to be modified externally.
	public abstract int		GID { get; }
	public abstract bool	AutoRelease { get; }

	public abstract void	Release();

	protected static int	sg_guid = 0;
}
