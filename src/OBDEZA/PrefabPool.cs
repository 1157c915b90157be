using UnityEngine;
using System.Collections.Generic;

namespace OBDEZA {
	/// <summary>
	/// A scene component that hands out instances of m_Prefab: Spawn reuses a despawned one
	/// (activated again) or instantiates a new one; Despawn deactivates it and keeps it.
	/// </summary>
	public class PrefabPool : MonoBehaviour {
		public GameObject	m_Prefab;

		List<GameObject>	m_All = new List<GameObject>();
		Stack<GameObject>	m_Free = new Stack<GameObject>();

		public GameObject Spawn() {
			GameObject go = null;
			while ( go == null && m_Free.Count > 0 ) {
				go = m_Free.Pop();		// skip the ones destroyed meanwhile
			}
			if ( go == null ) {
				go = (GameObject)Instantiate( m_Prefab );
				m_All.Add( go );
			}
			go.SetActive( true );
			return go;
		}

		public void Despawn( GameObject go ) {
			if ( !IsPoolObj( go ) ) {
				Dbg.LogErr( "PrefabPool.Despawn: {0} is not from pool {1}", go.name, name );
				return;
			}
			if ( m_Free.Contains( go ) ) {
				return;		// already despawned
			}
			go.SetActive( false );
			m_Free.Push( go );
		}

		public bool IsPoolObj( GameObject go ) {
			return m_All.Contains( go );
		}

		/// <summary>
		/// Takes every instance back; with bDestroy they are destroyed and the pool starts empty.
		/// </summary>
		public void Clear( bool bDestroy ) {
			if ( bDestroy ) {
				foreach ( var go in m_All ) {
					if ( go != null ) {
						Destroy( go );
					}
				}
				m_All.Clear();
				m_Free.Clear();
			}
			else {
				foreach ( var go in m_All ) {
					if ( go != null ) {
						Despawn( go );
					}
				}
			}
		}
	}
}
