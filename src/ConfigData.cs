/*
 * Holds game-wide tuning values as serialized fields behind plain get/set properties, plus layer
 * masks and animator state hashes derived from them. Init turns the configured layer names into
 * bit masks and the configured state names into hashes. Until Init has run, the mask fields are 0
 * and the hash list is empty, so anything that reads them should run after it.
 */
using UnityEngine;
using System.Collections.Generic;
namespace OBDEZA;

public class ConfigData : Singleton<ConfigData>
{
	#region Initialization

	public override void Init()
	{
		base.Init();

		// LayerMask.GetMask sets one bit per named layer; for a player on layer 8 the mask would
		// be 1 << 8 = 256.
		m_PlayerLayerMask = LayerMask.GetMask( Constants.Layer.Player );
		m_CannotShootLinkLayerMask = LayerMask.GetMask( Constants.Layer.Player, Constants.Layer.LevelTrigger );
		m_ReactToHitLayerMask = LayerMask.GetMask( Constants.Layer.Enemy, Constants.Layer.Hittable );

		// Stores Animator.StringToHash of each configured name in the same order, so callers can
		// compare animator state hashes instead of strings.
		foreach( var name in m_HandDetailStateNames )
			m_HandDetailStates.Add( Animator.StringToHash( name ) );
	}

	public override void Fini()
	{
		base.Fini();
	}

	#endregion

	#region Properties

	public bool AllowUpdate
	{
		set { m_AllowUpdate = value; }
		get { return m_AllowUpdate; }
	}

	public bool AllowFixedUpdate
	{
		set { m_AllowFixedUpdate = value; }
		get { return m_AllowFixedUpdate; }
	}

	public bool AllowTimerUpdate
	{
		set { m_AllowTimerUpdate = value; }
		get { return m_AllowTimerUpdate; }
	}

	public float PlayerSpd
	{
		set { m_PlayerSpd = value; }
		get { return m_PlayerSpd; }
	}

	public float XRotMul
	{
		set { m_XRotMul = value; }
		get { return m_XRotMul; }
	}

	public float YRotMul
	{
		set { m_YRotMul = value; }
		get { return m_YRotMul; }
	}

	public float JumpForce
	{
		set { m_JumpForce = value; }
		get { return m_JumpForce; }
	}

	public int PlayerLayerMask
	{
		get { return m_PlayerLayerMask; }
	}

	/// <summary>
	/// Bitwise complement of the player mask: with a player mask of 256, this is every bit except
	/// bit 8, so a query using it matches every layer but Player.
	/// </summary>
	public int NonPlayerLayerMask
	{
		get { return ~m_PlayerLayerMask; }
	}

	/// <summary>
	/// Complement of the Player and LevelTrigger mask, so every layer except those two; before Init
	/// the stored mask is 0 and this returns -1, which means all layers.
	/// </summary>
	public int CanShootLinkLayerMask
	{
		get { return ~m_CannotShootLinkLayerMask; }
	}

	public int ReactToHitLayerMask
	{
		get { return m_ReactToHitLayerMask; }
	}

	public float ShootInterval
	{
		set { m_ShootInterval = value; }
		get { return m_ShootInterval; }
	}

	public float LaserLastTime
	{
		set { m_LaserLastTime = value; }
		get { return m_LaserLastTime; }
	}

	public float WHOBoardChangeTime
	{
		set { m_WHOBoardChangeTime = value; }
		get { return m_WHOBoardChangeTime; }
	}
	
	public GUISkin DbgSkin
	{
		get { return m_DbgGUISkin; }
	}

	public float BlurDecreaseSpd
	{
	    set { m_BlurDecreaseSpd = value; }
	    get { return m_BlurDecreaseSpd; }
	}

	/// <summary>
	/// Returns the list itself rather than a copy, so a change made by one caller is seen by every
	/// other reader.
	/// </summary>
	public List<int> HandDetailStates
	{
	    get { return m_HandDetailStates; }
	}

	public int HandDetailRndRange
	{
	    set { m_HandDetailRndRange = value; }
	    get { return m_HandDetailRndRange; }
	}

	public Texture2D FaderTex
	{
	    get { return m_FaderTexture; }
	    set { m_FaderTexture = value; }
	}

	public float MaxLinkLen
	{
		get { return m_MaxLinkLen; }
		set { m_MaxLinkLen = value; }
	}

	#endregion

	#region Members

	[SerializeField]
	bool m_AllowUpdate = true;

	[SerializeField]
	bool m_AllowFixedUpdate = true;

	[SerializeField]
	bool m_AllowTimerUpdate = true;

	[SerializeField]
	float m_PlayerSpd = 5.0f;

	[SerializeField]
	float m_XRotMul = 1.1f;

	[SerializeField]
	float m_YRotMul = 1.1f;

	[SerializeField]
	float m_JumpForce = 3;

	[SerializeField]
	float m_ShootInterval = 1.0f;

	[SerializeField]
	float m_LaserLastTime = 0.5f;

	[SerializeField]
	float m_WHOBoardChangeTime = 3.0f;

	[SerializeField]
	float m_BlurDecreaseSpd = 15f; // how fast the blurValue will decrease

	List<int> m_HandDetailStates = new List<int>(); // StateNameHash List for checking if player can change hand detail

	[SerializeField]
	int m_HandDetailRndRange = 500; // Range for random selecting hand detail

    [SerializeField]
    UnityEngine.GUISkin m_DbgGUISkin;

    [SerializeField]
    List<string> m_HandDetailStateNames;

    [SerializeField]
    Texture2D m_FaderTexture;

	[SerializeField]
	float m_MaxLinkLen = 50f;

	/// <summary>
	/// These are not serialized and are filled only in Init, so they read 0 until Init runs.
	/// </summary>
	int m_PlayerLayerMask;
	int m_CannotShootLinkLayerMask;
	int m_ReactToHitLayerMask;

	#endregion
}
