/*
 * Shop tile offering a rewarded ad for a fixed 2-coin reward. Its look follows whether the profile
 * still allows shop ads: the first sprite with glow when allowed, the second with white noise when
 * not. A click shows the ad only if still allowed. On completion one ad is spent, the coins are
 * added and the look is recomputed, and resuming from pause recomputes it too.
 */
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;

public class TVWatchItem : MonoBehaviour
{
    private const int CoinsReward = 2;

    [SerializeField]
    protected Image m_Image;
    [SerializeField]
    protected GameObject m_glow;
    [SerializeField]
    protected GameObject m_whiteNoise;
    [SerializeField]
    protected Sprite[] m_States;
    [SerializeField]
    protected Button m_button;
    [SerializeField]
    private Text m_priceText;

    private void Awake()
    {
        SetActive(SingletonManual<Profile>.Instance.AnimalInfoSettings.IsCanWatchShopAds());
        m_priceText.text = CoinsReward.ToString();
        m_button.onClick.AddListener(OnWatchADS);
        // Placed last among its siblings, so it is drawn after them and, under a layout group,
        // positioned last.
        GetComponent<RectTransform>().SetAsLastSibling();
    }

    /// <summary>
    /// Even with isActive true the profile is re-checked, so the tile looks available only when an
    /// ad can be watched now. m_States needs at least two sprites.
    /// </summary>
    private void SetActive(bool isActive)
    {
        if (isActive == false)
        {
            m_Image.sprite = m_States[1];
            m_glow.SetActive(false);
            m_whiteNoise.SetActive(true);
        }
        else
        {
            if (SingletonManual<Profile>.Instance.AnimalInfoSettings.IsCanWatchShopAds() == true)
            {
                m_Image.sprite = m_States[0];
                m_glow.SetActive(true);
                m_whiteNoise.SetActive(false);
            }
            else
            {
                m_Image.sprite = m_States[1];
                m_glow.SetActive(false);
                m_whiteNoise.SetActive(true);
            }
        }
        m_priceText.text = CoinsReward.ToString();
    }

    private void OnWatchADS()
    {
        if (SingletonManual<Profile>.Instance.AnimalInfoSettings.IsCanWatchShopAds() == true)
        {
            UnityAdsController.ShowRewardedAd(OnShowComplete, OnShowFailed);
        }
        else
        {
            SetActive(false);
        }
    }

    private void OnShowComplete()
    {
        // The ad is spent before the coins are added, and the look is recomputed from the profile
        // afterwards.
        SingletonManual<Profile>.Instance.AnimalInfoSettings.SpendShopAds();
        SingletonManual<MainManager>.Instance.AccountInfo.AddCoins(CoinsReward, CoinSourceType.ShopAds, false);
        SetActive(SingletonManual<Profile>.Instance.AnimalInfoSettings.IsCanWatchShopAds());
    }

    private void OnShowFailed()
    {

    }

    protected virtual void OnDestroy()
    {
        m_button.onClick.RemoveListener(OnWatchADS);
    }

    private void OnApplicationPause(bool isPause)
    {
        // The look is recomputed only on resume, when isPause is false.
        if (isPause == false)
        {
            SetActive(SingletonManual<Profile>.Instance.AnimalInfoSettings.IsCanWatchShopAds());
        }
    }
}
