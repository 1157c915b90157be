/*
 * Keeps one spawned copy of m_ToSpawn under this object. While the transform has no children, a
 * countdown runs. When the countdown reaches zero, a new instance is created, handed to
 * Misc.AddChild with this transform, and the countdown restarts at m_SpawnDelay.
 */
using UnityEngine;

namespace OBDEZA
{
    public class ObjSpawnPoint : MonoBehaviour
    {
        public GameObject m_ToSpawn;
        public float m_SpawnDelay = 5.0f;

        /// <summary>
        /// Starts at zero, so the first spawn happens on the first childless frame.
        /// </summary>
        private float m_LeftDelayTime = 0.0f;
        private Transform m_Tr;

		void Start () 
        {
            Dbg.Assert(m_ToSpawn != null, "ObjSpawnPoint.Start: m_ToSpawn is empty: {0}", name );

            m_Tr = transform;
	    }

        void Update()
        {
            if (_NeedSpawn())
            {
                // The countdown runs only while there are no children. After a pickup, the next
                // copy appears a full m_SpawnDelay later.
                m_LeftDelayTime -= Time.deltaTime;
                if (m_LeftDelayTime <= 0.0f)
                {
                    m_LeftDelayTime = m_SpawnDelay;

                    GameObject go = (GameObject)GameObject.Instantiate(m_ToSpawn);
                    Misc.AddChild(m_Tr, go, true);
                }
            }
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(transform.position, Vector3.one * 1.0f);
        }

        #region internal helper
        bool _NeedSpawn()
        {
            // Any child at all counts, not only spawned copies. A child placed in the editor
            // therefore blocks spawning.
            return m_Tr.childCount == 0;
        }
        #endregion
    }
}
