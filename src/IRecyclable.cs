/// <summary>
/// An object kept by ObjectPool: OnSpawn when handed out, OnDespawn when taken back.
/// </summary>
public interface IRecyclable {
	void OnSpawn();
	void OnDespawn();
}
