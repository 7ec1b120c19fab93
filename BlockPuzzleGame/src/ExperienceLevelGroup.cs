/*
 * Drives one level marker on the level map and the friend icons attached to it. Activate compares
 * the marker's level with the animal's level: on a match it moves the dog image here and may play
 * a grow-and-shrink pulse, above it the marker is dimmed, and below it any overlay is removed.
 * AddUser places up to three friend icons into three fixed roots. Pressing any icon toggles the
 * Animator's "IsOpen" bool; opening starts a five-second auto-close and raises EventGroupOpened so
 * the owner can call CloseGroup on the other groups.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ExperienceLevelGroup : MonoBehaviour
{
    /// <summary>
    /// Used by ExperienceLevelUI as a dictionary key, so each group on the map needs a distinct
    /// value, or Awake's Add throws.
    /// </summary>
    [SerializeField] private int m_level;
    [SerializeField] private Image m_image;
    [SerializeField] private Image m_extraLvlImage;
    [SerializeField] private Sprite m_inactiveSprite;
    [SerializeField] private Text m_lvlText;
    [SerializeField] private RectTransform m_dogImage;
    [SerializeField] private SoundObject m_sound;
    [SerializeField] private Image m_lvlImagePrototype;
    [SerializeField] private ExperienceLevelUser m_prototype;
    [SerializeField] private Transform m_firstRoot;
    [SerializeField] private Transform m_secondRoot;
    [SerializeField] private Transform m_thirdRoot;
    [SerializeField] private Animator m_animation;
 
    private const string OpenAnimationName = "IsOpen";
    /// <summary>
    /// Sizes m_users and caps AddUser, so any friends beyond three are silently dropped.
    /// </summary>
    private const int MaxUserCount = 3;
    private const float ImageTransparancy = 0.3f;
    private const float AnimSpeed = 1.4f;
    private const float OpenGroupTime = 5f;

    /// <summary>
    /// x is the resting scale and y the peak scale of the level-up pulse.
    /// </summary>
    private readonly Vector2 m_rangeSize = new Vector2(1f, 1.5f);
    private readonly ExperienceLevelUser[] m_users = new ExperienceLevelUser[MaxUserCount];

    private int m_userCount;
    private Coroutine m_closeCoroutine;
    private Image m_lvlImage;

    public event Action<ExperienceLevelGroup> EventGroupOpened;

    public int Level
    {
        get { return m_level; }
    }

    public void AddUser(Texture2D avatar, string usrName)
    {
        if (m_userCount == MaxUserCount)
        {
            return;
        }
        
        // A count of 0 picks the first root, 1 the second and 2 the third.
        Transform root = m_userCount == 0 ?  
            m_firstRoot : m_userCount == 1 ? 
            m_secondRoot : m_thirdRoot;

        // Passing false places the icon in the root's local layout. The prototype is deactivated
        // in Start, so the copy must be activated explicitly.
        ExperienceLevelUser instance = Instantiate(m_prototype, root, false);
            
        instance.SetData(avatar, usrName);
        // Every icon shares one handler, so pressing any of them toggles the whole group.
        instance.EventButtonPressed += OnFriendIconPressed;
        instance.gameObject.SetActive(true);

        m_users[m_userCount] = instance;
        m_userCount++;
    }

    public void Activate(int animalLevel)
    {
        if (m_level == animalLevel)
        {
            // Puts the dog in this group's anchored coordinates, offset by (-4, 9).
            m_dogImage.anchoredPosition = ((RectTransform)transform).anchoredPosition 
                + new Vector2(-4, 9f);

            if (ExperienceManager.Instance.LevelChangedFlag)
            {
                StartCoroutine(LevelUpAnim(m_dogImage));
            }
            if (m_extraLvlImage != null)
            {
                m_extraLvlImage.gameObject.SetActive(false);
            }
        }
        else if (m_level % 10 == 0)
        {
            // Reached only when the levels differ, since a match was handled above. For example,
            // level 20 is dimmed while the animal is at 15, and shown fully with its extra image
            // hidden at 25.
            if (m_level > animalLevel)
            {
                SetTransparency();
            }
            else
            {
                SetOpacity();
                m_extraLvlImage.gameObject.SetActive(false);
            }
        }
        else if (m_level > animalLevel)
        {
            // An ordinary level that is not yet reached is dimmed; reached ones fall to SetOpacity
            // below.
            SetTransparency();
        }
        else
        {
            SetOpacity();
        }
    }

    public void CloseGroup()
    {
        // Does nothing until an icon has opened the group, because m_closeCoroutine is only
        // assigned in OnFriendIconPressed.
        if (m_closeCoroutine != null)
        {
            m_animation.SetBool(OpenAnimationName, false);
            StopCoroutine(m_closeCoroutine);
        }
    }

    #region MonoBehaviour

    protected void Awake()
    {
    }

    protected void Start()
    {
        // Both prototypes are templates that stay inactive. The level image prototype is optional,
        // but the user prototype must be assigned.
        if (m_lvlImagePrototype != null)
        {
            m_lvlImagePrototype.gameObject.SetActive(false);
        }
        m_prototype.gameObject.SetActive(false);
    }

    protected void Reset()
    {
        m_level = 0;
        m_image = null;
        m_extraLvlImage = null;
        m_inactiveSprite = null;
        m_lvlText = null;
        m_dogImage = null;
        m_sound = null;
        m_lvlImagePrototype = null;
        m_prototype = null;
        m_firstRoot = null;
        m_secondRoot = null;
        m_thirdRoot = null;
        m_animation = null;
    }

    #endregion
    
    private void SetTransparency()
    {
        // Chooses between two ways of dimming: with no inactive sprite, a copy of the overlay
        // prototype is created; otherwise the sprite is swapped.
        if (m_inactiveSprite == null)
        {
            m_lvlImage = Instantiate(m_lvlImagePrototype, transform, false);
            // Taking the text's sibling index pushes the text one place later, so the overlay
            // renders beneath the text.
            m_lvlImage.transform.SetSiblingIndex(m_lvlText.transform.GetSiblingIndex());
            m_lvlImage.gameObject.SetActive(true);
        }
        else
        {
            // overrideSprite changes what is displayed while leaving m_image.sprite untouched.
            m_image.overrideSprite = m_inactiveSprite;
        }
    }

    private void SetOpacity()
    {
        if (m_lvlImage != null)
        {
            Destroy(m_lvlImage);
            m_lvlImage = null;
        }
    }

    private IEnumerator LevelUpAnim(Transform image)
    {
        // Waits one second before the sound and the pulse start.
        yield return new WaitForSeconds(1f);
        m_sound.PlaySound(0);

        while (true)
        {
            Vector3 localScale = image.localScale;
            // Scale grows by AnimSpeed per second, so going from 1.0 to 1.5 takes about 0.5 / 1.4
            // ≈ 0.36 s, and shrinking back takes the same.
            float delta = localScale.x + Time.deltaTime * AnimSpeed;
            image.localScale = new Vector2(delta, delta);

            if (image.localScale.x >= m_rangeSize.y)
            {
                // Clamps to the peak so that a long frame cannot overshoot before the shrink phase
                // begins.
                image.localScale = new Vector2(m_rangeSize.y, m_rangeSize.y);
                break;
            }

            yield return null;
        }

        while (image.localScale.x > m_rangeSize.x)
        {
            Vector3 localScale = image.localScale;
            float delta = localScale.x - Time.deltaTime * AnimSpeed;
            image.localScale = new Vector2(delta, delta);

            if (image.localScale.x <= m_rangeSize.x)
            {
                image.localScale = new Vector2(m_rangeSize.x, m_rangeSize.x);
                break;
            }

            yield return null;
        }
    }

    private IEnumerator CloseGroupInner()
    {
        // The group stays open for OpenGroupTime (5 s) unless it is closed sooner.
        yield return new WaitForSeconds(OpenGroupTime);
        m_animation.SetBool(OpenAnimationName, false);
    }

    private void OnFriendIconPressed()
    {
        // The current bool is read first, so successive presses alternate between opening and
        // closing.
        bool isGrouptOpened = m_animation.GetBool(OpenAnimationName);
        m_animation.SetBool(OpenAnimationName, !isGrouptOpened);

        if (isGrouptOpened)
        {
            // When the group is closed by a press, the pending auto-close is stopped.
            StopCoroutine(m_closeCoroutine);
        }
        else
        {
            // Each opening starts a new timer. The event lets the owner close every other group.
            m_closeCoroutine = StartCoroutine(CloseGroupInner());
            EventGroupOpened.SafeInvoke(this);
        }
    }
}
