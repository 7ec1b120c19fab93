/*
 * Button that acts as a tab with an on state. A click turns it on, and while on it shows
 * m_activeSprite as the image's override sprite. Each state change raises EventStatePreChanged
 * before the value and sprite change, and EventStateChanged after them, which lets a group switch
 * other tabs off first. A click never turns it off; that happens only through the IsOn setter.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Events;

[AddComponentMenu("UI/User/Tab Button", 31)]
public class TabButton : Button, IToggable
{
    public event Action<IToggable, bool> EventStatePreChanged;
    public event Action<IToggable, bool> EventStateChanged;

    [SerializeField]
    private Sprite m_activeSprite;

    bool m_isOn;

    #region IToggable
    public bool IsOn
    {
        get{ return m_isOn; }
        set
        {
            if (m_isOn == value)
                return;

            // Listeners still see the old IsOn value here.
            EventStatePreChanged.SafeInvoke(this, value);

            m_isOn = value;

            image.overrideSprite = value ? m_activeSprite : null;

            EventStateChanged.SafeInvoke(this, value);
        }
    }
    #endregion

    #region MonoBehaviour
    protected override void Awake()
    {
        base.Awake();

        onClick.AddListener(OnClicked);
    }

    protected override void Start()
    {
        base.Start();

        // A tab that starts off announces that state once, so listeners can sync with it.
        if (!IsOn)
            EventStateChanged.SafeInvoke(this, false);
    }

    protected override void DoStateTransition(Selectable.SelectionState state, bool instant)
    {
        base.DoStateTransition(state, instant);

        // Returning to Normal under SpriteSwap lets the base call replace the override sprite, so
        // the active sprite is put back while the tab is on.
        if(state == Selectable.SelectionState.Normal && transition == Selectable.Transition.SpriteSwap && IsOn)
        {
            image.overrideSprite = m_activeSprite;
        }
    }
    #endregion

    #region private methods
    private void OnClicked()
    {
        if (IsOn)
            return;

        IsOn = true;
    }
    #endregion
}
