/*
 * Makes the IToggable components found under this object behave as one exclusive set. Awake
 * collects them from child objects down to m_findToggableChildDepth levels and subscribes to each
 * one's pre-change event. When any of them is about to turn on, every other registered one is
 * switched off first. With m_forceSelect, Awake keeps only the first one already on, or turns the
 * first registered one on when none is.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

[AddComponentMenu("UI/User/Toggable Group", 32)]
public class ToggableGroup : UIBehaviour
{
    /// <summary>
    /// 1 searches direct children only, 2 adds grandchildren, and so on.
    /// </summary>
    [SerializeField]
    [Tooltip("0 - unlimited")]
    private int m_findToggableChildDepth = 1;

    [SerializeField]
    private bool m_forceSelect = true;

    private List<IToggable> m_allToggables = new List<IToggable>();

    #region public methods
    /// <summary>
    /// Registering the same toggable twice adds it to the list twice and subscribes the handler
    /// twice.
    /// </summary>
    public void RegisterToggable(IToggable toggable)
    {
        toggable.EventStatePreChanged += OnToggleStatePreChanged;

        m_allToggables.Add(toggable);
    }

    public void UnregisterToggable(IToggable toggable)
    {
        toggable.EventStatePreChanged -= OnToggleStatePreChanged;

        bool result = m_allToggables.Remove(toggable);
    }

    #region properties
    /// <summary>
    /// Returns the group's own list, so changes made through it affect the group.
    /// </summary>
    public List<IToggable> Toggables
    {
        get{ return m_allToggables; }
    }
    #endregion

    #endregion

    #region MonoBehaviour
	protected override void Awake()
	{
		base.Awake();

        // Direct children count as level 1.
        RegisterChildrenToggables(transform, currentLevel: 1);

        if(m_forceSelect && m_allToggables.Count > 0)
        {
            bool hasOnSwitcher = false;
            foreach (IToggable toggable in m_allToggables)
            {
                if (toggable.IsOn)
                {
                    // Later ones that are already on are switched off; switching off never
                    // triggers the exclusion handler, so the list is not changed during this loop.
                    if(hasOnSwitcher)
                    {
                        toggable.IsOn = false;
                    }
                    hasOnSwitcher = true;
                }
            }

            // Turning the first one on goes through its pre-change event, so the handler also
            // switches the rest off.
            if (!hasOnSwitcher)
                m_allToggables[0].IsOn = true;
        }
	}
    #endregion

    #region private methods
    private void RegisterChildrenToggables(Transform trans, int currentLevel)
    {
        // Example with depth 1: children at level 1 are scanned, and the recursive call for their
        // children at level 2 returns at once.
        if (m_findToggableChildDepth != 0 && currentLevel > m_findToggableChildDepth)
            return;

        for (int i = 0; i < trans.childCount; i++)
        {
            Transform t = trans.GetChild(i);

            // Every UIBehaviour on the child is tested, so one object can contribute several
            // toggables.
            UIBehaviour[] behvrs = t.gameObject.GetComponents<UIBehaviour>();
            foreach (UIBehaviour b in behvrs)
            {
                IToggable toggable = b as IToggable;
                if (toggable != null)
                {
                    RegisterToggable(toggable);
                }
            }

            RegisterChildrenToggables(t, currentLevel + 1);
        }
    }

    private void OnToggleStatePreChanged(IToggable toggable, bool newState)
    {
        // Switching off needs no action, which also keeps the handler from running again for the
        // others it switches off.
        if (!newState)
            return;

        foreach (IToggable other in m_allToggables)
        {
            if (other == toggable)
                continue;

            other.IsOn = false;
        }
    }
    #endregion
}
