/*
 * Opens the dice match scene. On Start it shows a waiting screen and sends an enter request. Enter
 * answers are logged until one reports the game started; that answer hands the seat index and
 * partner names to the game screen, which then replaces the waiting screen. When the game screen
 * reports it is finished, the main scene is loaded.
 */
using System.Diagnostics;
using WelmeTix;
using GalveDor;
using TorroRo;
using UnityEngine;

public class BlackJackView : MonoBehaviour
{
    [SerializeField]
    private MiniGameWaitingScreen m_blackJackWaitingScreen;
    [SerializeField]
    private BlackJackGameScreen m_blackJackGameScreen;

    /// <summary>
    /// Because of Conditional, calls to Log and the evaluation of their arguments are dropped
    /// unless DEBUG_BLACK_JACK_VIEW is defined.
    /// </summary>
    [Conditional("DEBUG_BLACK_JACK_VIEW")]
    [DebuggerStepThrough]
    private static void Log(string msg)
    {
    }

    protected void Awake()
    {
    }

    public void Start()
    {
        Log("Start");

        m_blackJackWaitingScreen.Text = "Waiting for partners";
        m_blackJackWaitingScreen.gameObject.SetActive(true);
        m_blackJackGameScreen.gameObject.SetActive(false);
        m_blackJackGameScreen.EventGameFinished += OnLeaveBlackJackGame;

        CmdEnterBlackJackGameAnswer.EventExecute += OnEnterBlackJackGame;

        var enterBlackJackGameMsg = CommandsCacher.GetDesc<CmdEnterBlackJackGameDesc>();
        MainManager.Instance.MultiplayerManager.Send(enterBlackJackGameMsg);
    }

    public void OnDestroy()
    {
        m_blackJackGameScreen.EventGameFinished -= OnLeaveBlackJackGame;
        CmdEnterBlackJackGameAnswer.EventExecute -= OnEnterBlackJackGame;
    }

    protected void Reset()
    {
        m_blackJackWaitingScreen = null;
        m_blackJackGameScreen = null;
    }

    /// <summary>
    /// Answers arriving before IsStarted are only logged; the handler unsubscribes on the first
    /// started answer, so SetPlayers runs once.
    /// </summary>
    private void OnEnterBlackJackGame(CmdEnterBlackJackGameAnswerDesc answer)
    {
        foreach (var partner in answer.Partners)
        {
            Log(string.Concat("partner: ", partner));
        }

        if (answer.IsStarted)
        {
            CmdEnterBlackJackGameAnswer.EventExecute -= OnEnterBlackJackGame;

            m_blackJackWaitingScreen.gameObject.SetActive(false);
            m_blackJackGameScreen.SetPlayers(answer.PlayerIndex, answer.Partners);
            m_blackJackGameScreen.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Leaves the match by loading the main scene through LoadManager.
    /// </summary>
    private void OnLeaveBlackJackGame()
    {
        LoadManager.LoadLevelFromLoader(LoadManager.MainSceneName, 15.0f);
    }
}
