/*
 * Spinning pickup. When the player's collider touches its trigger, it adds m_EnergyVolume to the
 * level's energy panel, capped at 100, plays a sound and destroys itself. At full energy it stays
 * in place. OnTriggerStay keeps retrying, so the pickup is taken as soon as energy drops while the
 * player still overlaps it.
 */
using UnityEngine;

namespace OBDEZA
{
    public class Energy : MonoBehaviour
    {
        public float m_RotateSpd = 180.0f;
        public float m_EnergyVolume = 25.0f;

        private Transform m_Tr;
        
        void Start()
        {
            m_Tr = transform;
        }

        void Update()
        {
            // Spins about the local z axis by m_RotateSpd degrees per second of TimeMgr time.
            m_Tr.Rotate(0, 0, TimeMgr.RealScaledDeltaTime * m_RotateSpd);
        }

        private void OnTriggerEnter(Collider c)
        {
            _Process(c);
        }

        private void OnTriggerStay(Collider c)
        {
            _Process(c);
        }

        private void _Process(Collider c)
        {
            if (c.CompareTag(Constants.Tags.Player))
            {
                BaseLvCtrl lvCtrl = LvUtil.GetLvCtrl();
                EnergyPanel energyPanel = lvCtrl.GetEnergyModule();
                Dbg.Assert(energyPanel != null, "Energy._Process: failed to get energyModule");
                // Returning without destroying leaves the pickup available for a later touch.
                if (energyPanel.Energy >= 100.0f)
                {
                    return;
                }

                // For example, 90 + 25 = 115 is capped to 100.
                energyPanel.Energy = Mathf.Min(100.0f, energyPanel.Energy + m_EnergyVolume);

                AudioCtrl.Instance.PlayOneShot(Constants.Audios.EnergyGet);

                GameObject.Destroy(gameObject);
            }
        }
    }
}
