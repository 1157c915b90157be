/*
 * Each physics step, clears the player singleton's collision info.
 */
using UnityEngine;
using OBDEZA;

public class LastFixedUpdate : MonoBehaviour {

	void FixedUpdate () {

		PlayerCtrl player = PlayerCtrl.Instance;

		player.ResetCollisionInfos();
	
	}
}
