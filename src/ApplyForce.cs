using UnityEngine;

[RequireComponent( typeof(Rigidbody) )]
public class ApplyForce : MonoBehaviour
{
	/// <summary>
	/// defines when this object should be applied a force.
	/// KeyDown: in the first frame the key is down.
	/// KeyUp: in the first frame the key is up.
	/// Key: as long as the key is down.
	/// </summary>
	public enum InputDetect
	{
		KeyDown,
		KeyUp,
		Key
	}

	#region Methods

	void Start()
	{
		m_RB = rigidbody;
	}

	// a key's down/up shows in one frame, which may have no fixed step or several: kept until a fixed step takes it
	void Update()
	{
		m_KeyDown |= Input.GetKeyDown( m_KC );
		m_KeyUp |= Input.GetKeyUp( m_KC );
	}

	void FixedUpdate()
	{
		bool applyForce = false;
		switch( m_InputDetect )
		{
		case InputDetect.KeyDown:
			if( m_KeyDown )
				applyForce = true;
			break;
		case InputDetect.KeyUp:
			if( m_KeyUp )
				applyForce = true;
			break;
		case InputDetect.Key:
			if( Input.GetKey( m_KC ) )
				applyForce = true;
			break;
		}
		m_KeyDown = m_KeyUp = false;

		if( applyForce )
		{
			Dbg.Log( "apply force: {0:F3}", m_RelForce );
			m_RB.AddRelativeForce( m_RelForce, m_ForceMode );
		}
	}

	#endregion

	#region Members

	public Vector3 m_RelForce = new Vector3(0f, 0f, 15f);
	public KeyCode m_KC = KeyCode.KeypadMultiply;
	public ForceMode m_ForceMode = ForceMode.Impulse;
	public InputDetect m_InputDetect = InputDetect.KeyDown;

	Rigidbody m_RB;
	bool m_KeyDown, m_KeyUp;
	
	#endregion
}
