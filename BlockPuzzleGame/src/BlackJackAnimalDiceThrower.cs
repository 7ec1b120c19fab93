/*
 * Plays an animal throwing animation before the dice move. The base class poses and activates the
 * dice, and this class then freezes the active dice animator at speed 0 and fires the Throwing
 * trigger. OnDiceThrewByAnimation later restores speed 1 on whichever animator m_isTwoDices
 * recorded.
 */
using WelmeTix;
using UnityEngine;

public class BlackJackAnimalDiceThrower : BlackJackDiceThrower
{
    [SerializeField]
    private Animator m_animator;

    public const string AnimationNameThrowing = "Throwing";
        
    private bool m_isTwoDices;

    public string Name { get; set; }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Reset()
    {
        base.Reset();
        this.m_animator = null;
    }

    protected override void SetInitialDicesPosition()
    {
        base.SetInitialDicesPosition();
        // The base call only copies the start marker's position, so the root's rotation is also
        // aligned here.
        this.m_dicesRoot.rotation = m_diceStartPosition.rotation;
    }

    protected override void OnDiceThrew(int val)
    {
        base.OnDiceThrew(val);
        // The speed is set after the base call activates this animator, so the die stays paused
        // until OnDiceThrewByAnimation runs.
        m_oneDice.speed = 0.0f;
        m_isTwoDices = false;
        m_animator.SetTrigger(AnimationNameThrowing);
    }

    protected override void OnDicesThrew(int firstVal, int secondVal)
    {
        base.OnDicesThrew(firstVal, secondVal);
        m_twoDices.speed = 0.0f;
        m_isTwoDices = true;
        m_animator.SetTrigger(AnimationNameThrowing);
    }

    /// <summary>
    /// Resumes only the animator chosen by the last throw, so it depends on a throw handler having
    /// run first.
    /// </summary>
    protected void OnDiceThrewByAnimation()
    {
        if (m_isTwoDices)
        {
            m_twoDices.speed = 1.0f;
        }
        else
        {
            m_oneDice.speed = 1.0f;
        }
    }
}
