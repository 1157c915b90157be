/*
 * Moves the object while keypad keys are held, adding up each held key's speed vector. With
 * m_FixedUpdate off it shifts the transform every frame; with it on it moves during physics steps,
 * through the rigidbody if there is one.
 */
using System;
using UnityEngine;

namespace OBDEZA
{
    public class KeyboardMovObj : MonoBehaviour
    {
	    private Transform m_Tr;
	    private Rigidbody m_Rb;


	    [Serializable]
	    public struct KeyInfo
	    {
		    public string m_desc;
		    public KeyCode m_key;
		    public Vector3 m_speed;
		    public KeyInfo(string desc, KeyCode kc, Vector3 v)
		    {
			    m_desc = desc;
			    m_key = kc;
			    m_speed = v;
		    }
	    }
	    /// <summary>
	    /// These are the default bindings. Speeds are in units per second, since each one is scaled
	    /// by the frame or step time.
	    /// </summary>
	    public KeyInfo[] m_infos = new KeyInfo[]
	    {
		    new KeyInfo("Up", KeyCode.Keypad4, new Vector3(0f, 1f, 0f)),
		    new KeyInfo("Down", KeyCode.Keypad6, new Vector3(0f, -1f, 0f)),
		    new KeyInfo("Front", KeyCode.Keypad5, new Vector3(0f, 0f, 1f)),
		    new KeyInfo("Back", KeyCode.Keypad2, new Vector3(0f, 0f, -1f)),
		    new KeyInfo("Left", KeyCode.Keypad1, new Vector3(-1f, 0f, 0f)),
		    new KeyInfo("Right", KeyCode.Keypad3, new Vector3(1f, 0f, 0f)),
	    };

	    public bool m_FixedUpdate;

	    void Start ()
	    {
		    m_Tr = transform;
		    m_Rb = rigidbody;

	    }
	
	    void Update ()
	    {
		    if (m_FixedUpdate)
			    return;

		    // Only the first six bindings are read, so m_infos needs at least six entries.
		    int N = 6;
		    Vector3 mov = Vector3.zero;
		    for (int i = 0; i < N; ++i)
		    {
			    KeyInfo info = m_infos[i];
			    if (Input.GetKey(info.m_key))
				    mov += info.m_speed * Time.deltaTime;
		    }
		    // Held keys add up: Keypad4 and Keypad3 at deltaTime 0.02 give (0.02, 0.02, 0).
		    if (mov != Vector3.zero)
			    m_Tr.position += mov;

	    }

	    void FixedUpdate()
	    {
		    if (!m_FixedUpdate)
			    return;
		    int N = 6;
		    Vector3 mov = Vector3.zero;
		    for (int i = 0; i < N; ++i)
		    {
			    KeyInfo info = m_infos[i];
			    if (Input.GetKey(info.m_key))
				    mov += info.m_speed * Time.fixedDeltaTime;
		    }
		    if (mov != Vector3.zero)
		    {
			    // MovePosition lets the physics engine carry the body; without a rigidbody the
			    // transform is shifted directly.
			    if (m_Rb != null)
				    m_Rb.MovePosition(m_Rb.position + mov);
			    else
				    m_Tr.position += mov;
		    }
	    }
    }
}
