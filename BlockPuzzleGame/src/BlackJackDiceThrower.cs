/*
 * Shows a player's throw as posed dice models. Assigning PlayerInfo subscribes to its single-die
 * and two-dice events. Each event hides both dice animators and turns the relevant die transforms
 * so the thrown face shows. It then moves the dice root to the start marker and activates only the
 * matching animator. Subclasses extend Awake, Reset, SetInitialDicesPosition and both throw
 * handlers.
 */
using System;
using WelmeTix;
using UnityEngine;

public abstract class BlackJackDiceThrower : MonoBehaviour
{
    [SerializeField]
    protected Transform m_diceStartPosition;

    [SerializeField]
    protected Transform m_dicesRoot;
    [SerializeField]
    protected Animator m_oneDice;
    [SerializeField]
    protected Animator m_twoDices;
    [SerializeField]
    protected Transform m_firstDice;
    [SerializeField]
    protected Transform m_secondDice;
    [SerializeField]
    protected Transform m_thirdDice;

    private BlackJackPlayerInfo m_playerInfo;

    /// <summary>
    /// These are the face values passed to RotateDice as initial; RotateDice accepts only 1 and 6
    /// there and throws for any other value.
    /// </summary>
    protected const int FirstDiceDefaultValue = 1;
    protected const int SecondDiceDefaultValue = 1;
    protected const int ThirdDiceDefaultValue = 6;

    public BlackJackPlayerInfo PlayerInfo
    {
        get { return m_playerInfo; }
        // The setter unsubscribes the old player before subscribing the new one, so reassigning
        // the same player never doubles the handlers, and null detaches them.
        set
        {
            if (m_playerInfo != null)
            {
                m_playerInfo.EventDicesThrew -= OnDicesThrew;
                m_playerInfo.EventDiceThrew -= OnDiceThrew; 
            }
            m_playerInfo = value;
            if (value != null)
            {
                value.EventDiceThrew += OnDiceThrew;
                value.EventDicesThrew += OnDicesThrew; 
            }
        }
    }

    /// <summary>
    /// Empty here but virtual, so subclass overrides can call base.Awake without special cases.
    /// </summary>
    protected virtual void Awake()
    {
    }

    protected virtual void Reset()
    {
        this.m_diceStartPosition = null;
        this.m_dicesRoot = null;
        this.m_oneDice = null;
        this.m_twoDices = null;
        this.m_firstDice = null;
        this.m_secondDice = null;
        this.m_thirdDice = null;
    }

    /// <summary>
    /// Unsubscribes so that a destroyed thrower is not invoked by a player that is still alive.
    /// </summary>
    protected void OnDestroy()
    {
        if (m_playerInfo != null)
        {
            m_playerInfo.EventDicesThrew -= OnDicesThrew;
            m_playerInfo.EventDiceThrew -= OnDiceThrew;
        }
    }

    protected void DiableDices()
    {
        m_oneDice.gameObject.SetActive(false);
        m_twoDices.gameObject.SetActive(false);
    }

    protected virtual void SetInitialDicesPosition()
    {
        m_dicesRoot.transform.position = m_diceStartPosition.position;
    }

    /// <summary>
    /// Both dice are hidden first, so a two-dice throw left over from an earlier turn never shows
    /// beside the single die.
    /// </summary>
    protected virtual void OnDiceThrew(int val)
    {
        DiableDices();
        RotateDice(m_firstDice, FirstDiceDefaultValue, val);
        SetInitialDicesPosition();

        m_oneDice.gameObject.SetActive(true);
    }

    /// <summary>
    /// The pair uses its own transforms: the second die starts from face 1 and the third from face
    /// 6.
    /// </summary>
    protected virtual void OnDicesThrew(int firstVal, int secondVal)
    {
        DiableDices();
        RotateDice(m_secondDice, FirstDiceDefaultValue, firstVal);
        RotateDice(m_thirdDice, ThirdDiceDefaultValue, secondVal);
        SetInitialDicesPosition();

        m_twoDices.gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets the local rotation absolutely rather than relative to the current pose, as the base
    /// quaternion for the initial face times a fixed turn for the needed face. For example, initial
    /// 1 and need 4 gives identity times Euler(180,0,0), a half turn about X. When initial equals
    /// need, the die returns to identity before either value is checked. Any other initial value,
    /// or a need outside 1 to 6, throws.
    /// </summary>
    protected void RotateDice(Transform dice, int initial, int need)
    {
        if (initial == need)
        {
            dice.localRotation = Quaternion.identity;
            return;
        }

        Quaternion initialQuat;
        switch (initial)
        {
            case 1:
                initialQuat = Quaternion.identity;
                break;
            case 6:
                initialQuat = Quaternion.Euler(270.0f, 0.0f, 0.0f);
                break;
            default:
                throw new Exception(string.Concat("Unsupported initial value '", initial, "'"));
        }

        Quaternion needQuat;
        switch (need)
        {
            case 1:
                // The needed face is 1, so the die keeps its base pose without any extra turn.
                needQuat = initialQuat;
                break;
            case 2:
                needQuat = initialQuat * Quaternion.Euler(270.0f, 0.0f, 0.0f);
                break;
            case 3:
                needQuat = initialQuat * Quaternion.Euler(0.0f, 0.0f, 270.0f);
                break;
            case 4:
                needQuat = initialQuat * Quaternion.Euler(180.0f, 0.0f, 0.0f);
                break;
            case 5:
                needQuat = initialQuat * Quaternion.Euler(0.0f, 0.0f, 90.0f);
                break;
            case 6:
                needQuat = initialQuat * Quaternion.Euler(90.0f, 0.0f, 0.0f);
                break;
            default:
                throw new Exception(string.Concat("Unsupported destination value '", need, "'"));
        }
        
        dice.localRotation = needQuat;
    }
}
