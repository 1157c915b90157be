using UnityEngine;

namespace OBDEZA {
	public class ArmUI : MonoBehaviour {
		public Transform m_CamTr;

		Transform m_SelfTr;

		// Use this for initialization
		void Start () {
			Dbg.Assert( m_CamTr != null, "ArmUI.Start: m_CamTr not set" );
			m_SelfTr = transform;
		}

		// Update is called once per frame
		void Update () {
			m_SelfTr.rotation = m_CamTr.rotation;
		}
	}
}
