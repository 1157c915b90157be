using System;
using System.Collections.Generic;

/// <summary>
/// Keeps despawned objects for reuse. Spawn hands out a kept object or a new one (InitAction runs
/// on each new one); Despawn runs ResetAction and takes it back. IRecyclable objects get
/// OnSpawn/OnDespawn. ForceAcquire gives the pool shared by all users of T.
/// </summary>
public class ObjectPool<T> where T : class, new() {
	static ObjectPool<T>	sm_Shared = null;

	string		m_Name;
	Stack<T>	m_Free = new Stack<T>();

	public Action<T>	ResetAction;
	public Action<T>	InitAction;

	public ObjectPool( string name ) {
		m_Name = name;
	}

	public static ObjectPool<T> ForceAcquire() {
		if ( sm_Shared == null ) {
			sm_Shared = new ObjectPool<T>( typeof(T).Name );
		}
		return sm_Shared;
	}

	public T Spawn() {
		T obj;
		if ( m_Free.Count > 0 ) {
			obj = m_Free.Pop();
		}
		else {
			obj = new T();
			if ( InitAction != null ) {
				InitAction( obj );
			}
		}
		IRecyclable rec = obj as IRecyclable;
		if ( rec != null ) {
			rec.OnSpawn();
		}
		return obj;
	}

	public void Despawn( T obj ) {
		if ( ResetAction != null ) {
			ResetAction( obj );
		}
		IRecyclable rec = obj as IRecyclable;
		if ( rec != null ) {
			rec.OnDespawn();
		}
		m_Free.Push( obj );
	}
}
