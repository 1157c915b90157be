using UnityEngine;
using System.Collections.Generic;

namespace OBDEZA {
	/// <summary>
	/// Finds the scene's pools by the name of their game object and keeps them until destroyed.
	/// </summary>
	public class PoolMgr : NonBehaviourSingleton<PoolMgr> {
		Dictionary<string, PrefabPool>	m_Pools = new Dictionary<string, PrefabPool>();

		public PrefabPool Get( string name ) {
			PrefabPool pool = null;
			if ( !m_Pools.TryGetValue( name, out pool ) || pool == null ) {
				GameObject go = GameObject.Find( name );
				pool = ( go != null ) ? go.GetComponent<PrefabPool>() : null;
				if ( pool == null ) {
					Dbg.LogWarn( "PoolMgr.Get: no pool named {0}", name );
					return null;
				}
				m_Pools[name] = pool;
			}
			return pool;
		}
	}
}
