/*
 * While left Control is held, applies torque each physics step about m_Axis in the body's local
 * space, scaled by m_Power.
 */
using UnityEngine;

public class TestTorque : MonoBehaviour
{
	private Rigidbody m_RB;
	public float m_Power = 100f;

	public Vector3 m_Axis = new Vector3(1f, 0f, 0f);
	// Use this for initialization
	void Start () {
		m_RB = rigidbody;
	}

	
	void FixedUpdate () {
		if (Input.GetKey(KeyCode.LeftControl))
		{
			m_RB.AddRelativeTorque(m_Axis * m_Power * Time.fixedDeltaTime);
		}
	}
}
