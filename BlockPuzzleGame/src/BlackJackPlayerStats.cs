/*
 * Shows one seat's name, last throw, running dice total and win count. Throw and win values arrive
 * from the BlackJackPlayerInfo assigned through PlayerInfo. The game screen's events clear the
 * last throw when a round starts and zero the total when a match starts.
 */
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class BlackJackPlayerStats : MonoBehaviour
{
    public const string DefaultStatsText = "";
    public const string SkipStatsText = "-";

    [SerializeField]
    private BlackJackGameScreen m_gameScreen;
    [SerializeField]
    private Text m_playerName;
    [SerializeField]
    private Text m_currentStats;
    [SerializeField]
    private Text m_totalStats;
    [SerializeField]
    private Text m_winsCount;

    private BlackJackPlayerInfo m_playerInfo;

    /// <summary>
    /// Uses the same swap as the dice thrower: the old player's three handlers are removed before
    /// the new player's are added, so reassigning never doubles them.
    /// </summary>
    public BlackJackPlayerInfo PlayerInfo
    {
        get { return m_playerInfo; }
        set
        {
            if (m_playerInfo != null)
            {
                m_playerInfo.EventWinCountChanged -= OnWinCountChanged;
                m_playerInfo.EventDicesThrew -= OnDicesThrew;
                m_playerInfo.EventDiceThrew -= OnDiceThrew;
            }

            m_playerInfo = value;
            if (value != null)
            {
                value.EventDiceThrew += OnDiceThrew;
                value.EventDicesThrew += OnDicesThrew; 
                value.EventWinCountChanged += OnWinCountChanged;   
            }
        }
    }

    public string Name
    {
        get { return m_playerName.text; }
        set { m_playerName.text = value; }
    }

    /// <summary>
    /// Subscribes to the game screen assigned in the inspector; OnDestroy removes the same four
    /// handlers.
    /// </summary>
    protected void Awake()
    {
        m_gameScreen.EventStarted += OnStarted;
        m_gameScreen.EventRoundEnded += OnRoundEnded;
        m_gameScreen.EventRoundStarted += OnRoundStarted;
        m_gameScreen.EventFinished += OnFinished;
    }

    protected void Start()
    {
        m_currentStats.text = string.Empty;
        m_totalStats.text = 0.ToString();
        m_winsCount.text = 0.ToString();
    }

    protected void OnDestroy()
    {
        m_gameScreen.EventFinished -= OnFinished;
        m_gameScreen.EventRoundStarted -= OnRoundStarted;
        m_gameScreen.EventRoundEnded -= OnRoundEnded;
        m_gameScreen.EventStarted -= OnStarted;
    }

    protected void Reset()
    {
        this.m_gameScreen = null;
        this.m_playerName = null;
        this.m_currentStats = null;
        this.m_totalStats = null;
        this.m_winsCount = null;
    }

    /// <summary>
    /// The total is read from PlayerInfo.CurrentDiceSum rather than summed here, so it mirrors
    /// whatever sum the player holds when the event fires.
    /// </summary>
    private void OnDiceThrew(int val)
    {
        m_currentStats.text = val.ToString();
        m_totalStats.text = PlayerInfo.CurrentDiceSum.ToString();
    }

    /// <summary>
    /// For example, throws of 3 and 5 show as "3 : 5".
    /// </summary>
    private void OnDicesThrew(int firstVal, int secondVal)
    {
        m_currentStats.text = string.Format("{0} : {1}", firstVal.ToString(), secondVal.ToString());
        m_totalStats.text = PlayerInfo.CurrentDiceSum.ToString();
    }

    /// <summary>
    /// Raised on a match's first answer, before that throw is applied, so the total restarts at
    /// zero.
    /// </summary>
    private void OnStarted()
    {
        m_totalStats.text = "0";
    }

    private void OnRoundEnded()
    {
    }

    /// <summary>
    /// Only the last throw is cleared; the total carries across rounds within a match.
    /// </summary>
    private void OnRoundStarted()
    {
        m_currentStats.text = string.Empty;
    }

    private void OnFinished()
    {
    }

    private void OnWinCountChanged(int count)
    {
        m_winsCount.text = count.ToString();
    }
}
