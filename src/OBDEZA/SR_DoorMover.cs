using UnityEngine;

namespace OBDEZA
{
	/// <summary>
	/// TransformMover that plays the level's door slide sound each time a plain or true signal
	/// arrives, even when the base then refuses because a move is running.
	/// </summary>
	public class SR_DoorMover : SR_TransformMover
	{
        public override void OnSignal(BaseSignaler s)
        {
            BaseLvCtrl lvCtrl = LvUtil.GetLvCtrl();
            lvCtrl.PlayDoorSlideSound();
            base.OnSignal(s);
        }
	}
}
