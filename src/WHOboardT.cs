/*
 * Cycles the renderer's main texture through m_Texs, switching every ConfigData.WHOBoardChangeTime
 * seconds and wrapping back to the first entry.
 */
using UnityEngine;
using System.Collections.Generic;
using OBDEZA;

public class WHOboardT : MonoBehaviour {

	public List<Texture> m_Texs;
	public int			m_Idx = 0;

	float				m_TimeLeft;
	Renderer			m_Renderer;
	 
	// Use this for initialization
	void Start () {
		Dbg.Assert( m_Texs.Count > 0, "WHOBoardT.Start: no tex in list" );
		m_Renderer = renderer;
		Dbg.Assert( m_Renderer != null, "WHOBoardT.Start: failed to get renderer" );
		// Start always shows entry 0, and the first switch goes to m_Idx + 1.
		m_Renderer.material.mainTexture = m_Texs[0];
		_ResetTime();
	}
	
	// Update is called once per frame
	void Update () {
		m_TimeLeft -= Time.deltaTime;
		if ( m_TimeLeft < 0 ) {
			_ResetTime();
			// With three textures, index 2 wraps to 0.
			m_Idx = ( m_Idx + 1 )% m_Texs.Count;
			m_Renderer.material.mainTexture = m_Texs[m_Idx];
		}
	}

	void _ResetTime() {
		m_TimeLeft = Singleton<ConfigData>.Instance.WHOBoardChangeTime;
	}
}
