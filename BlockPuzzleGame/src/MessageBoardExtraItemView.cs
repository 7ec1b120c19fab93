using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Standalone purchase offer, not a MessageBoardView. It has its own close and buy events.
/// </summary>
public class MessageBoardExtraItemView : MonoBehaviour
{
	#region Events
	public event Action EventCloseButtonPressed;
	public event Action EventBuyButtonPressed;
	#endregion

	#region Fields
	[Header("Refs")]
	[SerializeField]
	private Text m_titleText;
	[SerializeField]
	private Text m_messageText;
	[SerializeField]
	private Button m_closeButton;
	[SerializeField]
	private Button m_buyButton;
	[SerializeField]
	private Text m_buyButtonText;
	[SerializeField]
	private Image m_icon;

	[Header("Prefs")]
	[SerializeField]
	private AudioClip m_buySound;
	#endregion

	#region Properties
	public string Title
	{
		set { m_titleText.text = value; }
	}
	
	public string Message
	{
		set { m_messageText.text = value; }
	}
	
	public string BuyText
	{
		set { m_buyButtonText.text = value; }
	}

	/// <summary>
	/// false hides the buy button entirely. IsBuyActive only greys it out.
	/// </summary>
	public bool IsBuyEnabled
	{
		set { m_buyButton.gameObject.SetActive(value); }
	}

	public bool IsBuyActive
	{
		set { m_buyButton.interactable = value; }
	}
	#endregion

	#region Methods
	public void SetItemIcon(PotionType potionType)
	{
		// First throws if the shop balance has no potion of this type.
		m_icon.overrideSprite = SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Potions.First(t => t.PotionType == potionType).Icon;
		// This resizes the icon to the sprite's pixel size. The ExtraItemType overload keeps the
		// current size.
		m_icon.rectTransform.sizeDelta = m_icon.overrideSprite.rect.size;
	}

	public void SetItemIcon(ExtraItemType itemType)
	{
		// Packages are matched by converting each package's product type, and other extras by
		// their own type. Each lookup throws if nothing matches.
		if(itemType.IsPackage())
		{
			PackageShopItemInfo[] packs = SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Packages;

			m_icon.overrideSprite = packs.First(t => t.PurchaseProductType.ToExtraItemType() == itemType).Icon;
		}
		else
		{
			m_icon.overrideSprite = SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.Extras.First(t => t.ExtraItemType == itemType).Icon;
		}
	}
	#endregion

	#region Unity methods
	protected void Awake()
	{
		m_closeButton.onClick.AddListener(OnCloseButtonClicked);
		m_buyButton.onClick.AddListener(OnBuyButtonClicked);
	}

	protected void OnDestroy()
	{
		m_buyButton.onClick.RemoveListener(OnBuyButtonClicked);
		m_closeButton.onClick.RemoveListener(OnCloseButtonClicked);
	}

	protected void Reset()
	{
		m_titleText = null;
		m_messageText = null;
		m_closeButton = null;
		m_buyButton = null;
		m_buyButtonText = null;
		m_icon = null;

		m_buySound = null;
	}
	#endregion

	#region Callbacks
	private void OnCloseButtonClicked()
	{
		EventCloseButtonPressed.SafeInvoke();
	}

	private void OnBuyButtonClicked()
	{
		// The sound starts before subscribers handle the purchase.
		SingletonGameObjectManual<SoundController>.Instance.PlaySound(m_buySound);
		EventBuyButtonPressed.SafeInvoke();
	}
	#endregion
}
