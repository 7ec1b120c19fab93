/*
 * Shows the level at which a locked shop item opens and plays the lock-removal animation. Callers
 * set Level to fill the text, then call Reveal to fire the animator trigger.
 */
using UnityEngine;
using UnityEngine.UI;

using WelmeTix;

public class ShopItemLock : MonoBehaviour
{
    [SerializeField]
    private Animator m_animator;
    [SerializeField]
    private Text m_unlockLvlText;

    /// <summary>
    /// Must match a trigger parameter in the Animator's controller for Reveal to start the
    /// animation.
    /// </summary>
    public const string LockAnimatorRevealName = "Reveal";

    /// <summary>
    /// Установка уровня разблокировки предмета
    /// </summary>
    public int Level
    {
        set
        {
            m_unlockLvlText.text = value.ToString();
        }
    }

    /// <summary>
    /// Начало анимации снятия замка с предмета
    /// </summary>
    public void Reveal()
    {
        m_animator.SetTrigger(LockAnimatorRevealName);
    }

    #region MonoBehaviour

    protected void Awake()
    {

    }

    protected void Reset()
    {
        m_animator = null;
        m_unlockLvlText = null;
    }

    #endregion
}
