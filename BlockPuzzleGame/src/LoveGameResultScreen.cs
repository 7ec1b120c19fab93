/*
 * Shows the outcome panel of the love mini-game. SetResult decides win or loss from how far each
 * player's match count falls short of the maximum, then swaps the icon and texts, and shows the
 * present text, buy button and skip button only on a loss. Awake wires the button clicks and
 * OnDestroy unhooks them, and each click is re-raised as one of the three public events. The
 * background click raises EventNextPressed only after a win, so a lost result is left through buy
 * or skip.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoveGameResultScreen : MonoBehaviour
{
    /// <summary>
    /// Largest shortfall from maxCount that still counts as a win, applied to each player
    /// separately.
    /// </summary>
    [SerializeField]
    private int m_allowedDif		= 2;
	[SerializeField]
	private Sprite m_winIcon;
	[SerializeField]
	private Sprite m_looseIcon		= null;
    [SerializeField]
    private Button m_backgroundButton = null;
	[SerializeField]
	private Image m_icon			= null;
	[SerializeField]
	private Text m_conjuctionCountText = null;
	[SerializeField]
	private Text m_warningText = null;
	[SerializeField]
	private Text m_presentText = null;
	[SerializeField]
	private Button m_buyButton = null;
    [SerializeField]
    private Button m_skipButton = null;

    public event Action EventBuyButtonPressed;
    public event Action EventSkipPressed;
    public event Action EventNextPressed;

    /// <summary>
    /// Set by SetResult and read by OnBackgroundClicked, so SetResult must run before a background
    /// click can lead anywhere.
    /// </summary>
    private bool m_isWin            = false;

	/// <summary>
	/// Example with maxCount 5 and m_allowedDif 2: counts 3 and 4 give shortfalls 2 and 1, so it is
	/// a win; counts 2 and 4 give shortfall 3, so it is a loss. Only the local count is printed,
	/// e.g. "3/5".
	/// </summary>
	public void SetResult(int conjCount, int partnerConjCount, int maxCount)
	{	
		int dif = maxCount - conjCount;
        int partnerDif = maxCount - partnerConjCount;

		m_isWin = dif <= m_allowedDif && partnerDif <= m_allowedDif;
        m_icon.overrideSprite = m_isWin ? m_winIcon : m_looseIcon;
		m_conjuctionCountText.text = string.Format("{0}/{1}", conjCount, maxCount);
        m_warningText.text = m_isWin ? "Congratulations!" :  "Not enough";
		m_presentText.gameObject.SetActive(!m_isWin);
		m_buyButton.gameObject.SetActive(!m_isWin);
		m_skipButton.gameObject.SetActive(!m_isWin);
	}

    protected void Awake()
    {
		m_backgroundButton.onClick.AddListener(OnBackgroundClicked);
		m_buyButton.onClick.AddListener(OnBuyButtonClicked);
		m_skipButton.onClick.AddListener(OnSkipButtonClicked);
    }
	
	protected void OnDestroy()
	{		
		m_skipButton.onClick.RemoveListener(OnSkipButtonClicked);
		m_buyButton.onClick.RemoveListener(OnBuyButtonClicked);
		m_backgroundButton.onClick.RemoveListener(OnBackgroundClicked);
	}

    protected void Reset()
    {
        m_allowedDif = 2;
		m_winIcon			= null;
        m_looseIcon         = null;
        m_backgroundButton  = null;
		m_icon				= null;
		m_conjuctionCountText = null;
		m_warningText		= null;
		m_presentText		= null;
		m_buyButton			= null;
        m_skipButton        = null;
    }

    /// <summary>
    /// After a loss the background click is ignored.
    /// </summary>
    private void OnBackgroundClicked()
    {
        if (m_isWin)
        {
            EventNextPressed.SafeInvoke();
        }
    }

	private void OnBuyButtonClicked()
	{
		EventBuyButtonPressed.SafeInvoke();
    }

    private void OnSkipButtonClicked()
    {
        EventSkipPressed.SafeInvoke();
    }
}
