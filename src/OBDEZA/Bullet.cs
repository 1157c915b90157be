/*
 * Moves a pooled projectile in a straight line and raycasts ahead each frame for a hit. Prepare
 * must be called after spawning. It places the bullet at the source, aims it along the velocity,
 * stores the pool, mask and source, and plays the fire sound. Update either reports a hit through
 * DMGCtrl and despawns, or advances and despawns once the travelled distance passes MaxDist.
 * OnDisable clears that distance so a reused instance starts from zero.
 */
using UnityEngine;

namespace OBDEZA
{
    public class Bullet : MonoBehaviour
    {
        #region event func

        private void Awake()
        {
            m_Tr = transform;
        }

        private void Update()
        {
            // The ray follows the bullet's forward axis, which Prepare aligned with the velocity.
            Ray r = new Ray(m_Tr.position, m_Tr.forward);

            // The ray covers this frame's travel plus BULLET_LENGTH of look-ahead. For example,
            // speed 50 with a 0.02 s frame gives 1 + 2 = 3 units.
            float dist = m_Velocity.magnitude * Time.deltaTime + BULLET_LENGTH;
            Transform collideTr = null;

            RaycastHit hit;
            if (Physics.Raycast(r, out hit, dist, m_RaycastLayerMask))
            {
                collideTr = hit.transform;
                // Physics.Raycast reports only the nearest hit, so when that is the shooter's own
                // transform the frame is treated as a miss and the bullet moves on.
                if( collideTr == m_SrcTr ){
                    collideTr = null;
                }
            }

            if (collideTr != null)
            {
                Vector3 pt = hit.point;
                Vector3 nor = hit.normal;

                _OnCollide(collideTr, ref pt, ref nor );
            }
            else
            {
                m_Tr.Translate(m_Velocity * Time.deltaTime, Space.World);
                // The look-ahead is subtracted again so only real travel is counted: 3 - 2 = 1
                // unit in the example. At 1 unit per frame and the default MaxDist of 150, the
                // bullet despawns after about 151 frames.
                m_CurDist += dist - BULLET_LENGTH;
                if (m_CurDist > m_MaxDist)
                {
                    m_BulletPool.Despawn(gameObject);
                }
            }
        }

        private void OnEnable()
        {

        }

        private void OnDisable()
        {
            // Pooled bullets are disabled on despawn and reused, so the counter must go back to
            // zero here.
            m_CurDist = 0.0f;
        }

        #endregion

        #region interface
        public void Prepare( Vector3 velocity, Transform srcTr, PrefabPool bulletPool, int raycastMask )
        {
            // Forward is set to point along the velocity, because Update's ray and the hit
            // direction depend on it.
            m_Tr.position = srcTr.position;
            m_Tr.LookAt(srcTr.position + velocity, Vector3.up);

            Velocity = velocity;
            SrcTr = srcTr;
            BulletPool = bulletPool;
            RaycastMask = raycastMask;

            // invoked when fire
            AudioCtrl.Instance.PlayOneShot(Constants.Audios.BulletShoot1, srcTr );
        }
        #endregion

        #region property
        public float MaxDist
        {
            get { return m_MaxDist; }
            set { m_MaxDist = value; }
        }

        public PrefabPool BulletPool
        {
            get { return m_BulletPool; }
            set { m_BulletPool = value; }
        }

        public Vector3 Velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public int RaycastMask
        {
            get { return m_RaycastLayerMask; }
            set { m_RaycastLayerMask = value; }
        }

        public Transform SrcTr
        {
            get { return m_SrcTr; }
            set { m_SrcTr = value; }
        }
        #endregion
        #region internal helper

        /// <summary>
        /// Fills a HitData acquired from DMGCtrl with the bullet as the hitter, the struck
        /// transform, the point and the normal, and hands it to DMGCtrl.OnHit. It then plays the
        /// hit sound at that point and returns the bullet to its pool, so nothing else runs for it
        /// this frame.
        /// </summary>
        private void _OnCollide( Transform hitTr, ref Vector3 pt, ref Vector3 nor )
        {
            HitData data = DMGCtrl.Instance.AcquireHitData();

            data.hitTr = m_Tr;
            data.beHitTr = hitTr;
            data.pos = pt;
            data.normal = nor;

            DMGCtrl.Instance.OnHit(data);

            AudioCtrl.Instance.PlayOneShot(Constants.Audios.BulletHit1, pt );

            m_BulletPool.Despawn(gameObject);
        }

        #endregion
        #region inspector
        [SerializeField]
        private float m_MaxDist = 150;
        #endregion
        #region members
        /// <summary>
        /// Extra ray length beyond one frame's travel, so hits just ahead of the next position are
        /// caught.
        /// </summary>
        public const float BULLET_LENGTH = 2.0f;

        private Vector3 m_Velocity;
        private float m_CurDist;
        private Transform m_Tr;
        private Transform m_SrcTr;
        private PrefabPool m_BulletPool;
        private int m_RaycastLayerMask;
        #endregion
    }
}
