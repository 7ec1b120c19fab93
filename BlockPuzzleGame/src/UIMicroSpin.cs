/*
 * A two-stage spinner built on UISpin. The first stage fills at a very high speed. SwitchState
 * then moves to a second stage with its own fill speed, a final background sprite and reversed
 * direction. A further SwitchState raises EventTimeOut, and enabling resets to the first stage.
 */
using System;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class UIMicroSpin : UISpin
{
    public event Action EventTimeOut;
    
    protected override float FillSpeed
    {
        get { return m_isSecondStage ? m_secStageFillSpeed : 10000f; }
    }

    public void SwitchState()
    {
        if (m_isSecondStage)
        {
            EventTimeOut.SafeInvoke();            
        }
        else
        {
            m_backImage.overrideSprite = m_finalBack;
            // Reverses relative to the direction saved in Awake, not the current one.
            IsClockwise = !m_defaultClockwise;
            m_isSecondStage = true;
        }

        // Without a second stage, the spin image is hidden on every call.
        if (!m_isWithSecStage)
        {
            m_image.gameObject.SetActive(false);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        m_defaultClockwise = IsClockwise;
    }

    protected override void Reset()
    {
        base.Reset();
        m_backImage = null;
        m_finalBack = null;
        m_isWithSecStage = true;
        m_secStageFillSpeed = 1f;
    }

    protected override void OnSetEnable(bool isEnable)
    {
        base.OnSetEnable(isEnable);

        if (isEnable)
        {
            m_backImage.overrideSprite = null;
            m_isSecondStage = false;
            IsClockwise = m_defaultClockwise;            
        }
    }

    [SerializeField]
    private Image m_backImage;
    [SerializeField]
    private Sprite m_finalBack;

    bool m_isSecondStage = false;
    bool m_defaultClockwise;
    [SerializeField]
    bool m_isWithSecStage = true;
    [SerializeField]
    private float m_secStageFillSpeed = 1f;    
}
