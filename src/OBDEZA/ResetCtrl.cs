/*
 * Keeps the GameObjects that carry Resetable components, added as each one registers in its Start.
 * ExecuteReset walks them and calls Handle on every Resetable whose mask accepts the given
 * checkpoint.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OBDEZA
{
    public class ResetCtrl : MonoBehaviour
    {
        List<GameObject> m_ToResetObjs = new List<GameObject>();

		void Start () 
        {
	    
	    }

        public void Add( Resetable r )
        {
            GameObject go = r.gameObject;
            // Duplicates are checked by GameObject, so an object with several Resetables is listed
            // once. ExecuteReset then finds all of them through GetComponents.
            if( !m_ToResetObjs.Contains(go) )
            {
                m_ToResetObjs.Add(go);
                Dbg.Log("ResetCtrl.Add: {0}", go.name );
            }
        }

        /// <param name="checkpointIdx">start at 1</param>
        public void ExecuteReset( int checkpointIdx )
        {
            foreach( GameObject go in m_ToResetObjs )
            {
                Resetable[] rs = go.GetComponents<Resetable>();
                foreach( Resetable r in rs )
                {
                    if( r.CanHandle(checkpointIdx) )
                    {
                        r.Handle(checkpointIdx);
                        Dbg.Log("ResetCtrl.ExecuteReset: {0}", go.name);
                    }
                }
            }
        }
    }
}
