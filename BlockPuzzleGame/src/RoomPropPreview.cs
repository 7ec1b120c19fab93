/*
 * Shows one room prop as a clickable tile and manages its level lock. ChangePreview binds
 * category, index and sprite. It adds a ShopItemLock when the prop's unlock level is above the
 * best animal level, or when the level is reached but the unlock is not yet recorded. In the
 * second case IsNeedUnlock stays set until OnItemRevealed plays the reveal and records the unlock.
 * Clicks are passed on only for available tiles.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RoomPropPreview : MonoBehaviour
{
    /// <summary>
    /// Passes the bound prop index, or -1 for the lock tile; it is not raised for unavailable
    /// tiles.
    /// </summary>
    public event Action<int> EventButtonClicked;

    public bool IsNeedUnlock
    {
        get;
        private set;
    }

    public bool IsAvailable
    {
        get;
        private set;
    }

    [SerializeField]
    private Image m_image;
    [SerializeField]
    private Button m_button;
    [SerializeField]
    private ShopItemLock m_lockPrototype;

    private ShopItemLock m_lock;
    private RoomPropCategory m_category;
    private int m_propIndex;

    public void SetSprite(Sprite sprite)
    {
        // overrideSprite replaces the shown sprite without changing the Image's assigned sprite,
        // and the size is then matched to the new sprite.
        m_image.overrideSprite = sprite;
        m_image.SetNativeSize();
    }

    public void ChangePreview(RoomPropCategory category, int index, Sprite sprite)
    {
        m_category = category;
        m_propIndex = index;

        bool isNeed = false;
        // Example: unlock level 5 with a best animal level of 7 makes the prop available, and if
        // the unlock is not yet recorded it gets a lock to reveal. With a best level of 3 it gets
        // a lock showing 5 and cannot be clicked.
        int level = BalanceManager.Instance.RoomPropBalance.GetUnlockLevel(category, index);
        IsAvailable = MainManager.Instance.AnimalInfo.MaxAnimalLevel >= level;
        IsNeedUnlock = false;

        if (IsAvailable)
        {
            // Available props with unlock level 0 or less get no lock.
            if (level > 0)
            {
                var isUnlocked = Profile.Instance.TutorialSettings.IsRoomItemUnlocked(category, index);
                if (!isUnlocked)
                {
                    // A lock that was still needed is destroyed before m_lock is replaced by a
                    // new instance.
                    if (m_lock != null) Destroy(m_lock.gameObject);
                    m_lock = Instantiate(m_lockPrototype, transform);
                    m_lock.Level = level;
                    IsNeedUnlock = true;
                    isNeed = true;
                }
            }
        }
        else
        {
            if (m_lock != null) Destroy(m_lock.gameObject);
            m_lock = Instantiate(m_lockPrototype, transform);
            m_lock.Level = level;
            isNeed = true;
        }

        // A lock left from a previous binding is removed when this binding needs none.
        if (m_lock != null && !isNeed)
        {
            // Destroys the ShopItemLock GameObject.
            Destroy(m_lock.gameObject);
            m_lock = null;
        }

        SetSprite(sprite);
    }

    /// <summary>
    /// Binds the tile to the lock shown in place of the props still to download. It stays
    /// clickable and passes -1, which is no prop's index.
    /// </summary>
    public void ChangePreviewToLock(Sprite sprite)
    {
        m_propIndex = -1;
        IsAvailable = true;
        IsNeedUnlock = false;
        if (m_lock != null)
        {
            Destroy(m_lock.gameObject);
            m_lock = null;
        }
        SetSprite(sprite);
    }

    public void SetBacklight(GameObject backlight)
    {
        // Reparenting moves the one shared backlight away from whichever tile held it; sibling
        // index 0 draws it first.
        backlight.transform.SetParent(transform, false);
        backlight.transform.SetSiblingIndex(0);
        backlight.SetActive(true);
    }

    public void OnItemRevealed()
    {
        if (IsNeedUnlock)
        {
            if (m_lock != null)
            {
                m_lock.Reveal();
            }

            // The unlock is recorded so that later bindings of this prop get no lock.
            Profile.Instance.TutorialSettings.SetRoomItemUnlocked(m_category, m_propIndex);
            IsNeedUnlock = false;
        }
    }
    
    private void Awake()
    {
    }

    private void Start()
    {
        m_button.onClick.AddListener(OnButtonClicked);
    }

    private void OnDisable()
    {
        // Locks of available tiles are removed when the tile is hidden; unavailable tiles keep
        // theirs.
        if (IsAvailable && m_lock != null)
        {
            Destroy(m_lock.gameObject);
            m_lock = null;
        }
    }

    private void OnDestroy()
    {
        m_button.onClick.RemoveListener(OnButtonClicked);
    }

    private void Reset()
    {
        m_image = null;
        m_button = null;
        m_lockPrototype = null;
    }

    private void OnButtonClicked()
    {
        if (IsAvailable)
        {
            EventButtonClicked.SafeInvoke(m_propIndex);
        }        
    }
}
