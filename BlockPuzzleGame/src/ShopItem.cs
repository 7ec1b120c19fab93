/*
 * Base for every shop slot. It wires the button click to EventItemSelected, which reaches
 * listeners only if the subclass's OnItemSelectedForBuying lets it through. It holds the shared
 * visuals: background, icon, price row and a selection animator. Subclasses set their own data and
 * then call Init. Init sets the icon and shows or hides the price row, then copies PriceText into
 * the label. Select and Buy are empty hooks for subclasses to fill.
 */
#pragma warning disable 067

using UnityEngine;
using UnityEngine.UI;
using System;
using WelmeTix;

public abstract class ShopItem : MonoBehaviour
{
    public event Action<ShopItem> EventItemSelected;

    [SerializeField]
    protected Button m_button = null;
    [SerializeField]
    protected Image m_background = null;
    [SerializeField]
    protected Image m_icon = null;
    [SerializeField]
    private GameObject m_priceRoot = null;
    [SerializeField]
    private Text m_priceText = null;

    [SerializeField]
    private Animator m_animator = null;
    /// <summary>
    /// Bool parameter on the animator that drives the selected look.
    /// </summary>
    private const string SelectAnimationParam = "IsSelected";

    private bool m_isSellable;
    public bool IsSellable
    {
        get
        {
            return m_isSellable;
        }

        set
        {
            m_isSellable = value;
            // The price row is visible exactly while the item is sellable.
            m_priceRoot.SetActive(value);
        }
    }

    public bool IsIconEnable
    {
        set
        {
            m_icon.gameObject.SetActive(value);
        }
    }

    public RectTransform IconTransform
    {
        get
        {
            return m_icon.rectTransform;
        }
    }
    
    protected void Init(Sprite backImage, Sprite icon, bool isWithPrice)
    {
        if (backImage != null)
        {
            m_background.overrideSprite = backImage;
        }

        m_icon.overrideSprite = icon;
        // The icon is resized to the sprite's own pixel rectangle, so the sprite must not be null.
        m_icon.rectTransform.sizeDelta = icon.rect.size;

        IsSellable = isWithPrice;

        // PriceText is read at this point, so subclasses must set any data it depends on before
        // calling Init.
        UpdatePrice();
    }

    public virtual void Select()
    {

    }

    public virtual void MarkSelected()
    {
        if (m_animator != null)
        {
            m_animator.SetBool(SelectAnimationParam, true);  
        }
    }

    public virtual void UnmarkSelected()
    {
        // Unlike MarkSelected, this also skips an animator whose object is inactive in the
        // hierarchy.
        if (m_animator != null && m_animator.gameObject.activeInHierarchy)
        {
            m_animator.SetBool(SelectAnimationParam, false);
        }
    }

    public virtual void Buy()
    {

    }
    
    public virtual bool CanSelect()
    {
        return true;
    }
    
    public abstract string PriceText { get; }

	protected virtual void Awake()
    {
        m_button.onClick.AddListener(OnItemSelectedForBuying);
	}

    protected virtual void OnDestroy()
    {
        m_button.onClick.RemoveListener(OnItemSelectedForBuying);
    }

    /// <summary>
    /// Unity calls this when the component is reset in the editor; it clears every serialized
    /// reference.
    /// </summary>
    protected virtual void Reset()
    {
        m_button = null;
        m_background = null;
        m_icon = null;
        m_priceRoot = null;
        m_priceText = null;
        m_animator = null;
    }

    protected void UpdatePrice()
    {
        m_priceText.text = PriceText;
    }

    protected virtual void OnItemSelectedForBuying()
    {
        EventItemSelected.SafeInvoke(this);
    }
}
