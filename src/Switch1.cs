/*
 * E-key lever like Switch. Instead of ticking a local signaler, it sends OnSwitch with itself to
 * the scene object returned by LvUtil.GetSceneObjGO, and that object decides what follows. Presses
 * are refused with an error sound while the switch is locked, transitioning, or already in the
 * Interact state.
 */
using UnityEngine;
using OBDEZA;

public class Switch1 : MonoBehaviour
{
    public float m_EffectDist = 4.0f;		// only in this radius can switch work..
    public bool m_Locked = false;

    private Transform m_SelfTr;
    private Animator m_Anim;
    private static readonly int HASH_Interact = Animator.StringToHash("Interact");

    void Start()
    {
        m_SelfTr = transform;
        m_Anim = GetComponent<Animator>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {
            PlayerCtrl pc = NonBehaviourSingleton<PlayerCtrl>.Instance;
            Transform playerTr = pc.PlayerTr;

            // Each Switch1 checks its own distance to the player, so only levers within
            // m_EffectDist respond to a press.
            float dist = (m_SelfTr.position - playerTr.position).magnitude;
            if (dist < m_EffectDist)
            {
                AnimatorStateInfo stateInfo = m_Anim.GetCurrentAnimatorStateInfo(0);
                if (m_Locked || m_Anim.IsInTransition(0) || stateInfo.IsName("Interact"))       // well
                {
                    _PlayErrSound();
                }
                else
                {
                    _PlayOKSound();

                    m_Anim.SetTrigger(HASH_Interact);
                    // must have one Active gameobject with script 'SK_OnSwitch'
                    GameObject go = LvUtil.GetSceneObjGO();
                    // The receiver is given this instance, so it can tell which lever was used and
                    // lock it through LockSwitch.
                    go.SendMessage("OnSwitch", this);			// decouple
                }
            }
        }
    }


    /// <summary>
    /// Nothing in this class sets the lock after use, so locking is left to whoever calls this.
    /// </summary>
    public void LockSwitch(bool bLock)
    {
        m_Locked = bLock;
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
