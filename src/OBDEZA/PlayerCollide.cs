/*
 * Forwards this object's Unity physics callbacks to the PlayerCtrl singleton. Contacts with solid
 * colliders go to OnCollision, and entering, staying in or leaving a trigger volume goes to
 * OnTrigger with the matching CollideState. A trigger enter or stay against a solid collider,
 * which Unity reports only when this object's own collider is the trigger, marks the player
 * grounded.
 */
using UnityEngine;

namespace OBDEZA {
public class PlayerCollide: MonoBehaviour {
	void OnCollisionEnter(Collision c) {
		if (!PlayerCtrl.HasInst)
			return;

		//have to exclude "IgnoreCollision" shit
		if (!c.collider.isTrigger)
			PlayerCtrl.Instance.OnCollision(c);
	}

	void OnCollisionStay(Collision c) {
		if (!PlayerCtrl.HasInst)
			return;

		if (!c.collider.isTrigger)
			PlayerCtrl.Instance.OnCollision(c);
	}

	void OnTriggerEnter(Collider c) {
		if (c.isTrigger)
			PlayerCtrl.Instance.OnTrigger(c, CollideState.Enter);
		else
			PlayerCtrl.Instance.OnGroundedTrigger(c);
	}

	void OnTriggerStay(Collider c) {
		if (c.isTrigger)
			PlayerCtrl.Instance.OnTrigger(c, CollideState.Stay);
		else
			PlayerCtrl.Instance.OnGroundedTrigger(c);
	}

	void OnTriggerExit(Collider c) {
		if (c.isTrigger)
			PlayerCtrl.Instance.OnTrigger(c, CollideState.Exit);
	}
}}
