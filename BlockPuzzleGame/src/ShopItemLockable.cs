/*
 * Adds level-based locking to a shop slot whose type T is listed in a persisted unlocked list.
 * When InitLockable is given a level, it compares that level with the animal's highest level.
 * Below that level the item stays unavailable and shows a lock. At or above it, the item is
 * available, but it keeps a lock until OnItemRevealed runs if its type isn't yet in UnlockedItems.
 * OnItemRevealed plays the reveal and records the type, so later inits skip the lock. Clicks are
 * forwarded only while the item is available.
 */
using System.Collections.Generic;
using UnityEngine;
using WelmeTix;

public abstract class ShopItemLockable<T> : ShopItem
{
    [SerializeField]
    private ShopItemLock m_lockPrototype = null;

    private ShopItemLock m_lock;

    public abstract T ItemType { get; }
    protected abstract List<T> UnlockedItems { get; }
    protected virtual Transform LockParent { get { return transform; } }
    
    public bool IsNeedUnlock { get; private set; }
    public bool IsAvailable { get; private set; }

    public void OnItemRevealed()
    {
        if (IsNeedUnlock)
        {
            // The reveal plays once per item; the type is added to UnlockedItems so it is not
            // locked again the next time it is built.
            m_lock.Reveal();
            UnlockedItems.Add(ItemType);
            IsNeedUnlock = false;
        }
    }

    protected void InitLockable()
    {
        IsAvailable = true;
    }

    protected void InitLockable(int unlockLevel)
    {
        // Example: unlockLevel 5 with highest level 3 makes the item unavailable and locked. With
        // highest level 6 and the type not yet in UnlockedItems, it is available but still waits
        // to be revealed.
        IsAvailable = MainManager.Instance.AnimalInfo.MaxAnimalLevel >= unlockLevel;
        IsNeedUnlock = false;
        if (IsAvailable)
        {
            // Items at level 0 never need a reveal.
            if (unlockLevel > 0)
            {
                bool isUnlocked = UnlockedItems.Contains(ItemType);
                if (!isUnlocked)
                {
                    m_lock = Instantiate(m_lockPrototype, LockParent);
                    m_lock.Level = unlockLevel;
                    IsNeedUnlock = true;
                }
            }
        } else {
            m_lock = Instantiate(m_lockPrototype, LockParent);
            m_lock.Level = unlockLevel;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }
    
    protected void OnDisable()
    {
        // Once revealed and available, the leftover lock object is destroyed when the slot is
        // disabled; a lock still waiting for its reveal is kept.
        if (IsAvailable && !IsNeedUnlock && m_lock != null)
        {
            Destroy(m_lock.gameObject);
        }
    }
    
    protected override void Reset()
    {
        base.Reset();
        m_lockPrototype = null;
    }
    
    protected override void OnItemSelectedForBuying()
    {
        // Locked, unavailable items swallow the click, so EventItemSelected never fires for them.
        if (IsAvailable)
        {
            base.OnItemSelectedForBuying();
        }
    }
}
