/*
 * Shop item that sells a bundle of bones for coins. Init stores the price, runs the base ShopItem
 * setup with a null first argument, then sets the bundle size, which also fills the count text.
 * Buy runs the base purchase, spends Price coins tagged with the bundle size and adds the bones to
 * the animal.
 */
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;

public class TamabonesShopItem : ShopItem
{
    #region Inspector Variables

    [SerializeField]
    private Text m_countText;

    #endregion


    #region Global Variables

    private int m_bonesCount;

    #endregion


    #region Properties

    public int BonesCount
    {
        get
        {
            return m_bonesCount;
        }
        // The setter keeps the count text in step, so m_countText must be assigned before Init
        // runs.
        private set
        {
            m_bonesCount = value;
            m_countText.text = value.ToString();
        }
    }

    public int Price { get; private set; }

    public override string PriceText
    {
        get
        {
            return Price.ToString();
        }
    }

    public Sprite Sprite
    {
        get
        {
            return m_icon.overrideSprite;
        }
    }

    #endregion


    #region Methods

    public void Init(Sprite icon, bool isWithPrice, int price, int bonesCount)
    {
        Price = price;
        Init(null, icon, isWithPrice);
        BonesCount = bonesCount;
    }

    public override void Buy()
    {
        base.Buy();
        // The spend reason is BuyBones_ followed by the count, for example BuyBones_10 for a
        // 10-bone bundle.
        SingletonManual<MainManager>.Instance.AccountInfo.SpendCoins(Price, CoinSpendType.BuyBones, string.Format("BuyBones_{0}", BonesCount));
        SingletonManual<MainManager>.Instance.AnimalInfo.BonesCount += BonesCount;
    }

    public override void MarkSelected()
    {
        base.MarkSelected();
    }

    #endregion


    #region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Reset()
    {
        base.Reset();
        m_countText = null;
    }

    #endregion
}
