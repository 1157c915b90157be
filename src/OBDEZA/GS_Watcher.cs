/*
 * Loads the prefab at Constants.Res.GlobalScript from Resources and instantiates it only when no
 * active object tagged GlobalScript is found, so instantiation is skipped whenever one already
 * exists.
 */
using UnityEngine;

/*
  simply do instantiate the 'GlobalScript' prefab when scene start
*/
namespace OBDEZA
{
    public class GS_Watcher : MonoBehaviour
    {
        void Awake()
        {
            var tGlobalScript = GameObject.FindGameObjectWithTag( Constants.Tags.GlobalScript );
            if( tGlobalScript == null )
            {
                var prefab = Resources.Load( Constants.Res.GlobalScript ) as GameObject;
                Dbg.Assert( prefab != null, "GS_Watcher.Awake: failed to get gsPrafab" );
                GameObject.Instantiate( prefab );
            }
        }
    }
} // namespace OBDEZA
