/*
 * Base for hit reactions: OnBeHit receives the HitData and does nothing unless it is overridden.
 */
using UnityEngine;

namespace OBDEZA
{
    public class Hittable : MonoBehaviour
    {
        public virtual void OnBeHit( HitData data )
        {

        }
    }
}    
