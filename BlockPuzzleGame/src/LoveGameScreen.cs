/*
 * Runs the love mini-game scene as a chain of sub-screens driven by server answers. Start shows
 * the waiting screen, listens for the enter answer and sends the enter command. That answer opens
 * the preference screen, whose choices are sent and compared with the partner's to count matches
 * for the result screen. On a loss the player can buy presents, each raising the local count,
 * while present answers from the partner raise the partner count. Next leads to the share screen.
 * Skip, keep and share send a leave command and load the main scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TorroRo;
using GalveDor;
using WelmeTix;

public class LoveGameScreen : MonoBehaviour
{
    [SerializeField]
    private MiniGameWaitingScreen m_loveGameWaiting = null;
	[SerializeField]
	private PreferenceScreen m_preference = null;
	[SerializeField]
	private LoveGameResultScreen m_result = null;
    [SerializeField]
    private SharePuppiesScreen m_share = null;
    [SerializeField]
    private LoveGamePresentShopScreen m_shop = null;
    public FacebookController m_facebookController = null;

	#region Data
    public FacebookController FacebookController
    {
        get
        {
            return m_facebookController;
        }
    }

	/// <summary>
	/// Number of positions where both players chose the same option, plus one for each present
	/// bought locally.
	/// </summary>
	private int m_conjuctionCount			= 0;
	/// <summary>
	/// Starts equal to the local count and is raised by each present-bought answer from the
	/// partner.
	/// </summary>
	private int m_partnerConjuctionCount	= 0;
	#endregion

    protected void Awake()
    {
		m_preference.EventCanceled += OnPreferenceCanceled;
		m_preference.EventFinished += OnPreferenceFinished;
		m_result.EventBuyButtonPressed += OnResultBuyClicked;
        m_result.EventSkipPressed += OnResultSkipClicked;
        m_result.EventNextPressed += OnResultNextClicked;
        m_share.EventKeepPuppies += OnKeepPuppies;
        m_share.EventSharePuppies += OnSharePuppies;
        m_shop.EventBackClicked += OnShopBackClicked;
        m_shop.EventPresentBought += OnPresentBought;
    }
	
	protected void Start()
	{
        m_loveGameWaiting.Text = "Searching for partner";
        m_loveGameWaiting.gameObject.SetActive(true);
        m_preference.gameObject.SetActive(false);
		m_result.gameObject.SetActive(false);
        m_share.gameObject.SetActive(false);
        m_shop.gameObject.SetActive(false);

		// The answer handler is registered before the enter command is sent, and the same command
		// object supplies the random screens to the preference screen.
		CmdEnterLoveGameAnswer.EventExecute += OnEnterLoveGameAnswer;

		CmdEnterLoveGameDesc enterCommand = CommandsCacher.GetDesc< CmdEnterLoveGameDesc >();
		m_preference.GenerateScreenIndexes(enterCommand.RandomScreens);
        SingletonManual<MainManager>.Instance.MultiplayerManager.Send(enterCommand);
	}
	
	/// <summary>
	/// Also removes the handlers on the static command events that may still be attached if the
	/// scene closes mid-flow. Removing a handler that was never added does nothing for standard C#
	/// events.
	/// </summary>
	protected void OnDestroy()
	{
        CmdLoveGamePresentBoughtAnswer.EventExecute -= OnLoveGamePresentBoughtAnswer;
		CmdChooseLovePreferencesAnswer.EventExecute -= OnChooseLovePreferencesAnswer;
		CmdEnterLoveGameAnswer.EventExecute -= OnEnterLoveGameAnswer;
        m_shop.EventPresentBought -= OnPresentBought;
        m_shop.EventBackClicked -= OnShopBackClicked;
        m_share.EventSharePuppies -= OnSharePuppies;
        m_share.EventKeepPuppies -= OnKeepPuppies;
        m_result.EventNextPressed -= OnResultNextClicked;
		m_result.EventBuyButtonPressed -= OnResultBuyClicked;
        m_result.EventSkipPressed -= OnResultSkipClicked;
		m_preference.EventFinished -= OnPreferenceFinished;
		m_preference.EventCanceled -= OnPreferenceCanceled;
	}
	
    protected void Reset()
    {
        m_loveGameWaiting    = null;
        m_preference		= null;
		m_result			= null;
        m_share             = null;
        m_shop              = null;
    }

    /// <summary>
    /// Shared exit for skip, keep and share: tells the server the player left, then loads the main
    /// scene through the loader.
    /// </summary>
    private void LeaveLoveGame()
    {
        CmdLeaveLoveGameDesc leaveCommand = CommandsCacher.GetDesc< CmdLeaveLoveGameDesc >();
        SingletonManual<MainManager>.Instance.MultiplayerManager.Send(leaveCommand);
        LoadManager.LoadLevelFromLoader(LoadManager.MainSceneName, 15f);
    }

	/// <summary>
	/// Cancelling has no effect here, and the preference screen stays open.
	/// </summary>
	private void OnPreferenceCanceled()
	{
	}
	
	/// <summary>
	/// Swaps the preference screen for the waiting screen, then sends the choices and waits for the
	/// partner's.
	/// </summary>
	private void OnPreferenceFinished(List< int > choices)
	{
		m_preference.gameObject.SetActive(false);
		
		m_loveGameWaiting.Text = "Waiting your partner";
        m_loveGameWaiting.gameObject.SetActive(true);

		// Subscribed just before the send and removed again by the handler itself, so one answer
		// is handled per send.
		CmdChooseLovePreferencesAnswer.EventExecute += OnChooseLovePreferencesAnswer;
		CmdChooseLovePreferencesDesc chooseCommand = CommandsCacher.GetDesc< CmdChooseLovePreferencesDesc >();
		// One entry is added per element of ChoiceResults, taken from choices at the same index,
		// keeping the server's order.
		for (int i = 0; i < m_preference.ChoiceResults.Count; i++)
		{
			int choice = choices[i];
			chooseCommand.Preferences.Add(choice);
		}
		SingletonManual<MainManager>.Instance.MultiplayerManager.Send(chooseCommand);
	}

	private void OnResultBuyClicked()
	{
		m_result.gameObject.SetActive(false);
        m_shop.gameObject.SetActive(true);
    }

    private void OnResultSkipClicked()
    {
        LeaveLoveGame();
    }

    /// <summary>
    /// Stops counting partner presents once the player moves on, so the partner count is frozen
    /// from here.
    /// </summary>
    private void OnResultNextClicked()
    {
        CmdLoveGamePresentBoughtAnswer.EventExecute -= OnLoveGamePresentBoughtAnswer;

        m_result.gameObject.SetActive(false);
        m_share.gameObject.SetActive(true);
    }

    private void OnKeepPuppies()
    {
        LeaveLoveGame();
    }

    private void OnSharePuppies()
    {
        LeaveLoveGame();
    }

    void OnShopBackClicked()
    {
        m_shop.gameObject.SetActive(false);
        m_result.gameObject.SetActive(true);
    }

    /// <summary>
    /// Example with 5 screens, 2 matches and m_allowedDif 2: the shortfall is 3, a loss. One
    /// present makes the local count 3 (shortfall 2), but the partner count is still 2, so it stays
    /// a loss until a partner present answer arrives.
    /// </summary>
    void OnPresentBought()
    {
        CmdLoveGamePresentBoughtDesc presentBought = CommandsCacher.GetDesc<CmdLoveGamePresentBoughtDesc>();
        SingletonManual<MainManager>.Instance.MultiplayerManager.Send(presentBought);
        m_shop.gameObject.SetActive(false);
        m_result.gameObject.SetActive(true);

        m_conjuctionCount++;
        m_result.SetResult(m_conjuctionCount, m_partnerConjuctionCount, m_preference.ScreenCount);
    }

	/// <summary>
	/// One-shot handler. Partner presents start being counted from this answer on.
	/// </summary>
	private void OnEnterLoveGameAnswer(CmdEnterLoveGameAnswerDesc answer)
	{
		CmdEnterLoveGameAnswer.EventExecute -= OnEnterLoveGameAnswer;
        CmdLoveGamePresentBoughtAnswer.EventExecute += OnLoveGamePresentBoughtAnswer;

		m_loveGameWaiting.gameObject.SetActive(false);
        m_preference.gameObject.SetActive(true);
		m_preference.SetScreenIndexes(answer.PlayingScreens);
	}
	
	/// <summary>
	/// Matches are counted index by index, e.g. own [0,2,1] against the partner's [0,1,1] gives 2.
	/// Pairs are symmetric, so the partner count starts with the same value. If the list sizes
	/// differ, the count stays 0 and a 0 result is shown.
	/// </summary>
	private void OnChooseLovePreferencesAnswer(CmdChooseLovePreferencesAnswerDesc answer)
	{
		CmdChooseLovePreferencesAnswer.EventExecute -= OnChooseLovePreferencesAnswer;
		
		m_conjuctionCount = 0;
		if (answer.OtherPreferences.Count != m_preference.ChoiceResults.Count)
		{
			//NOTE: some error
		}
		else
		{
			for (int i = 0; i < m_preference.ChoiceResults.Count; i++)
			{
				int choice = m_preference.ChoiceResults[i];
				int otherChoice = answer.OtherPreferences[i];
				if (choice == otherChoice)
				{
					m_conjuctionCount++;
				}
			}
		}

        // First answers arrived
        m_partnerConjuctionCount = m_conjuctionCount;
        m_loveGameWaiting.gameObject.SetActive(false);
        m_result.SetResult(m_conjuctionCount, m_partnerConjuctionCount, m_preference.ScreenCount);
		m_result.gameObject.SetActive(true);
	}

    /// <summary>
    /// Each present the partner buys adds one to their count and refreshes the result, which can
    /// turn a loss into a win.
    /// </summary>
    private void OnLoveGamePresentBoughtAnswer(CmdLoveGamePresentBoughtAnswerDesc answer)
    {
        m_partnerConjuctionCount++;
        m_result.SetResult(m_conjuctionCount, m_partnerConjuctionCount, m_preference.ScreenCount);
    }
}
