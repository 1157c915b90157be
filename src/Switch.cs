/*
 * Player-operated lever. Pressing E within m_EffectDist of the player plays the Interact animation
 * and ticks the BaseSignaler on the same GameObject. The press is refused with an error sound
 * while the switch is locked, while the Animator's base layer is transitioning, or while it is
 * already in the Interact state. With m_LockAfterUse the switch locks itself after one use until
 * LockSwitch(false) or UnlockSwitch.
 */
using UnityEngine;
using OBDEZA;

public class Switch : MonoBehaviour
{
    public float m_EffectDist = 4.0f;		// only in this radius can switch work..
    public bool m_LockAfterUse = false;
    public bool m_Locked = false;

    private Transform m_SelfTr;
    private Animator m_Anim;
    private BaseSignaler m_Signaler;
    /// <summary>
    /// Hashed once for all instances, so SetTrigger avoids a string lookup on every press.
    /// </summary>
    private static readonly int HASH_Interact = Animator.StringToHash("Interact");

	void Start () 
    {
        m_SelfTr = transform;
        m_Anim = GetComponent<Animator>();
        m_Signaler = GetComponent<BaseSignaler>();
	}

    void Update()
    {
        // Every Switch polls the key itself, so one press is handled by each switch in range.
        if (Input.GetKeyDown(KeyCode.E))
        {
            PlayerCtrl pc = NonBehaviourSingleton<PlayerCtrl>.Instance;
            Transform playerTr = pc.PlayerTr;

            // Straight-line distance between the pivots; the press counts only when it is strictly
            // under m_EffectDist.
            float dist = (m_SelfTr.position - playerTr.position).magnitude;
            if (dist < m_EffectDist)
            {
                AnimatorStateInfo stateInfo = m_Anim.GetCurrentAnimatorStateInfo(0);
                // Refusing during a transition or while Interact plays keeps a second press from
                // re-ticking the signaler mid-animation.
                if (m_Locked || m_Anim.IsInTransition(0) || stateInfo.IsName("Interact"))       // well
                {
                    _PlayErrSound();
                }
                else
                {
                    _PlayOKSound();

                    m_Anim.SetTrigger(HASH_Interact);
                    // A plain Tick, so what happens depends on which BaseSignaler subclass sits on
                    // this object.
                    m_Signaler.Tick();			// to do sth logical..

                    if (m_LockAfterUse)
                    {
                        LockSwitch(true);
                    }
                }
            }
        }
    }


    public void LockSwitch( bool bLock )
    {
        m_Locked = bLock;
    }

    public void UnlockSwitch()
    {
        m_Locked = false;
    }

    #region internal helper
    void _PlayOKSound()
    {
        AudioCtrl.Instance.PlayOneShot(Constants.Audios.Switch_OK, m_SelfTr.position);
    }

    void _PlayErrSound()
    {
        AudioCtrl.Instance.PlayOneShot(Constants.Audios.Switch_Err, m_SelfTr.position);
    }

    #endregion
}
