/*
 * Logs the name and instance ID of each collider entering this trigger.
 */
using UnityEngine;

namespace OBDEZA
{
    public class TriggerDetect : MonoBehaviour
    {
	    void OnTriggerEnter(Collider c)
	    {
		    Dbg.Log ("OnTriggerEnter: enter trigger: name:{0}, id: {1}", c.name, c.GetInstanceID());
	    }
    }
}
