/// <summary>
/// Base for pooled objects that only need to override what they use.
/// </summary>
public class BRecyclable : IRecyclable {
	public virtual void OnSpawn() {
	}

	public virtual void OnDespawn() {
	}
}
