using UnityEngine;

/*
  keep tr's localEulerAngles
*/
namespace OBDEZA
{
    public class KeepLocRot : MonoBehaviour
    {
        public Vector3 m_LocRot;
        private Transform m_Tr;

        private void Start()
        {
            m_Tr = transform;
        }

        // Update is called once per frame
        void Update()
        {
            m_Tr.localEulerAngles = m_LocRot;
        }
    }
} // namespace OBDEZA
