/*
 * Loads resources by name through Resources.Load and caches each successful load; a failed load
 * logs a warning, is not cached, and is tried again on the next request.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OBDEZA {
	/// <summary>
	/// Loads resources by name through Resources.Load and keeps the loaded ones.
	/// </summary>
	public class ResMgr : NonBehaviourSingleton<ResMgr> {
		public class Res {
			public Object	m_Resource;

			public bool Valid {
				get { return m_Resource != null; }
			}

			public T Get<T>() where T : Object {
				return m_Resource as T;
			}
		}

		Dictionary<string, Res>	m_Cache = new Dictionary<string, Res>();

		public Res GetRes( string name ) {
			Res res = null;
			// A cached entry is reused only while its resource is still non-null; otherwise the
			// name is loaded again.
			if ( m_Cache.TryGetValue( name, out res ) && res.Valid ) {
				return res;
			}
			res = new Res();
			res.m_Resource = Resources.Load( name );
			if ( res.Valid ) {
				m_Cache[name] = res;
			}
			else {
				Dbg.LogWarn( "ResMgr.GetRes: failed to load {0}", name );
			}
			return res;
		}
	}
}
