/*
 * Hands out HitData from Mem.New and consumes it in OnHit. OnHit passes the hit to the target's
 * Hittable component only when the target's layer is in ConfigData.ReactToHitLayerMask. It then
 * frees the data with Mem.Del in every case, so callers must not touch it afterwards.
 */
using UnityEngine;

namespace OBDEZA {
	public class DMGCtrl : NonBehaviourSingleton<DMGCtrl> {
		private static readonly int ENEMY_LAYER_IDX = LayerMask.NameToLayer(Constants.Layer.Enemy);

		public override void Init ()
		{
			base.Init ();
		}

		public override void Fini ()
		{
			base.Fini();
		}

		public HitData AcquireHitData() {
			return Mem.New<HitData>();
		}

		public void OnHit( HitData data ) {
			Transform hittedTr = data.beHitTr;
			int layerBit = 1 << hittedTr.gameObject.layer;
			if ( ( layerBit & Singleton<ConfigData>.Instance.ReactToHitLayerMask ) != 0 ) {
				var enemy = hittedTr.GetComponent<Hittable>();
				Dbg.Assert( enemy != null, "DMGCtrl.OnHit: failed to get BaseEnemy component on {0}", hittedTr.name );
				enemy.OnBeHit( data );
			}

			_ReleaseHitData( data );
		}

		public void OnEnemyDeath( Transform enemyTr ) {
		}

		void _ReleaseHitData( HitData data ) {
			Mem.Del( data );
		}
	}

	public class HitData {
		public Transform	hitTr;
		public Transform	beHitTr;
		public Vector3		pos;
		public Vector3		normal;
	}
}
