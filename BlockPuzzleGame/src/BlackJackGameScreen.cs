/*
 * Runs the screen for an AR dice match. SetPlayers creates one BlackJackPlayerInfo per name. It
 * wires the local seat to m_diceThrower, every other seat to an animal, and each seat up to the
 * panel count to a stats panel, then builds BlackJackRules. The first tap places the scene with
 * the Kudan tracker and shows the buttons. Button presses send throw or skip requests through the
 * multiplayer manager. Each throw answer is applied to the seat the rules say is on turn, Turn
 * advances past finished seats, and then either the buttons refresh or the match ends. The Turn
 * setter and the other events drive the stats panels.
 */
using System;
using System.Collections.Generic;
using Kudan.AR;
using WelmeTix;
using GalveDor;
using TorroRo;
using UnityEngine;
using UnityEngine.UI;

public class BlackJackGameScreen : MonoBehaviour
{
    public event Action EventGameFinished;
    public event Action EventStarted;
    public event Action EventRoundEnded;
    public event Action EventRoundStarted;
    public event Action EventFinished;

    [SerializeField]
    private KudanTracker m_kudan;
    [SerializeField]
    private Transform m_dogsRoot;
    [SerializeField]
    private GameObject m_modelObject;
    [SerializeField]
    private GameObject m_kudanBackRender;
    [SerializeField]
    private BlackJackAnimalDiceThrower[] m_animals = new BlackJackAnimalDiceThrower[0];
    [SerializeField]
    private BlackJackPlayerStats[] m_playersStats = new BlackJackPlayerStats[0];
    [SerializeField]
    private BlackJackDiceThrower m_diceThrower;
    [SerializeField]
    private Text m_sittingText;
    [SerializeField]
    private Button m_throwDiceButton;
    [SerializeField]
    private Button m_skipThrowDiceButton;
    [SerializeField]
    private Text m_throwDiceResult;
    [SerializeField]
    private Text m_playerWinText;

    private int m_thisPlayerIndex;
    private bool m_isSitting;
    private int m_sitCount;
    private BlackJackRules m_rules;
    private bool m_isDogsPlaced;
    private readonly List<BlackJackPlayerInfo> m_players = new List<BlackJackPlayerInfo>();

    /// <summary>
    /// Every turn advance goes through this setter, so EventRoundEnded fires whenever the rules
    /// report a round end; writing m_rules.Turn directly would skip that.
    /// </summary>
    private int Turn
    {
        get { return m_rules.Turn; }
        set
        {
            m_rules.Turn = value;
            if (m_rules.IsRoundEnd)
            {
                EventRoundEnded.SafeInvoke();
            }
        }
    }

    /// <summary>
    /// ownIndex is this device's seat, and m_animals holds only the other seats, so seats after
    /// ownIndex shift down by one. For example, with 3 names and ownIndex 1, seat 0 maps to animal
    /// 0, seat 1 to m_diceThrower and seat 2 to animal 1. Each call adds another OnScreenTapped
    /// subscription.
    /// </summary>
    public void SetPlayers(int ownIndex, List<string> players)
    {
        m_thisPlayerIndex = ownIndex;
        m_players.Clear();
        for (int i = 0; i < players.Count; ++i)
        {
            BlackJackAnimalDiceThrower animal = null;
            if (i < m_thisPlayerIndex)
            {
                animal = m_animals[i];
                animal.Name = players[i];
                animal.gameObject.SetActive(true);
            }
            else if (i > m_thisPlayerIndex)
            {
                animal = m_animals[i - 1];
                animal.Name = players[i];
                animal.gameObject.SetActive(true);
            }
            var p = new BlackJackPlayerInfo();
            m_players.Add(p);
            if (animal == null)
            {
                m_diceThrower.PlayerInfo = p;
            }
            else
            {
                animal.PlayerInfo = p;
            }
        }

        // Animals from index players.Count - 1 upward have no seat; in the example above that is
        // index 2 onward, so they are detached and hidden.
        for (int i = players.Count - 1; i < m_animals.Length; ++i)
        {
            var animal = m_animals[i];
            animal.PlayerInfo = null;
            animal.gameObject.SetActive(false);
        }

        // Panels map one to one onto seats, including the local one; panels beyond the seat count
        // are hidden in OnScreenTapped.
        for (int i = 0; i < m_playersStats.Length; ++i)
        {
            if (i < m_players.Count)
            {
                m_playersStats[i].Name = players[i];
                m_playersStats[i].PlayerInfo = m_players[i];
            }
        }

        // The screen's own handlers only echo the latest throw into m_throwDiceResult.
        foreach (var player in m_players)
        {
            player.EventDiceThrew += OnDiceThrew;
            player.EventDicesThrew += OnDicesThrew;
        }

        // The rules are built from the filled list, and StartGame needs them, so this order
        // matters.
        m_rules = new BlackJackRules(m_players);
        StartGame();
        GameInput.EventClick += OnScreenTapped;
    }

    /// <summary>
    /// The result text and all stats panels stay hidden until the first tap places the scene.
    /// </summary>
    protected void Awake()
    {
        m_throwDiceResult.gameObject.SetActive(false);

        foreach (var stats in m_playersStats)
        {
            stats.gameObject.SetActive(false);
        }
        m_isSitting = true;
    }

    /// <summary>
    /// Only the sitting prompt is visible at first; the throw and skip buttons appear on the first
    /// tap.
    /// </summary>
    protected void Start()
    {
        CmdBlackJackSitPlacedAnswer.EventExecute += OnBlackJackSitPlacedAnswer;
        CmdThrowBlackJackDicesAnswer.EventExecute += OnThrowBlackJackDicesAnswer;

        m_sittingText.gameObject.SetActive(true);
        m_throwDiceButton.gameObject.SetActive(false);
        m_skipThrowDiceButton.gameObject.SetActive(false);
        m_throwDiceResult.gameObject.SetActive(false);
        m_playerWinText.gameObject.SetActive(false);
        m_throwDiceButton.onClick.AddListener(OnThrowDicesButtonClicked);
        m_skipThrowDiceButton.onClick.AddListener(OnSkipThrowDicesButtonClicked);

        m_kudan.enabled = true;
    }

    /// <summary>
    /// Undoes the subscriptions made in SetPlayers, Start and OnFinished; removing a handler that
    /// was never added has no effect on a C# event.
    /// </summary>
    protected void OnDestroy()
    {
        m_rules = null;

        foreach (var player in m_players)
        {
            player.EventDicesThrew -= OnDicesThrew;
            player.EventDiceThrew -= OnDiceThrew;
        }
        m_players.Clear();

        GameInput.EventClick -= OnExitClick;
        GameInput.EventClick -= OnScreenTapped;
        CmdThrowBlackJackDicesAnswer.EventExecute -= OnThrowBlackJackDicesAnswer;
        CmdBlackJackSitPlacedAnswer.EventExecute -= OnBlackJackSitPlacedAnswer;
        m_skipThrowDiceButton.onClick.RemoveListener(OnSkipThrowDicesButtonClicked);
        m_throwDiceButton.onClick.RemoveListener(OnThrowDicesButtonClicked);
    }

    protected void Reset()
    {
        this.m_kudan = null;
        this.m_dogsRoot = null;
        this.m_animals = new BlackJackAnimalDiceThrower[0];
        this.m_playersStats = new BlackJackPlayerStats[0];
        this.m_sittingText = null;
        this.m_throwDiceButton = null;
        this.m_skipThrowDiceButton = null;
        this.m_throwDiceResult = null;
        this.m_playerWinText = null;
        this.m_diceThrower = null;
    }

    /// <summary>
    /// EventFinished fires before the check. If the whole game is over, the winner's name is read
    /// from the stats panel of the same seat, and later taps also run OnExitClick. Otherwise a new
    /// match starts at once.
    /// </summary>
    private void OnFinished()
    {
        EventFinished.SafeInvoke();

        if (m_rules.IsGameFinished)
        {
            var index = m_players.IndexOf(m_rules.GameWinner);
            m_playerWinText.text = string.Format("Player {0} wins", m_playersStats[index].Name);
            m_playerWinText.gameObject.SetActive(true);   
            GameInput.EventClick += OnExitClick;
        }
        else
        {
            StartGame();
        }
    }

    /// <summary>
    /// Every player and the rules are reset, only the seat on turn can throw, and skip starts
    /// disabled.
    /// </summary>
    private void StartGame()
    {
        m_players.ForEach(t =>
            {
                t.ResetGame();
            });
        m_rules.Reset();
        m_throwDiceButton.interactable = (m_rules.PlayerTurn == m_thisPlayerIndex);
        m_skipThrowDiceButton.interactable = false;
    }

    /// <summary>
    /// Skip is offered only on the local seat's turn and never in the first or an extra round.
    /// </summary>
    private void UpdateButtonInteractability()
    {
        var index = m_rules.PlayerTurn;
        m_throwDiceButton.interactable = (index == m_thisPlayerIndex);
        m_skipThrowDiceButton.interactable = 
            !m_rules.IsFirstRound &&
            !m_rules.IsExtraRound &&
            (index == m_thisPlayerIndex); 
    }

    /// <summary>
    /// Starts ArbiTrack at the floor pose the tracker reports, then turns the dogs to face the
    /// camera.
    /// </summary>
    private void PlaceMarkerlessKudanObjet(bool isFirstTime)
    {
        Vector3 position;
        Quaternion rotation;
        m_kudan.FloorPlaceGetPose(out position, out rotation);
        m_kudan.ArbiTrackStart(position, rotation);
        
        RotateDogsToCamera(isFirstTime);
    }

    /// <summary>
    /// Looks from the dogs toward the camera. On first placement the yaw turns by 180 degrees, so
    /// euler.y 30 becomes 210; re-placements keep 30. The Z angle is camera.rotation.z, a
    /// quaternion component, minus 90.
    /// </summary>
    private void RotateDogsToCamera(bool isFirstTime)
    {
        var camera = m_kudan._renderingCamera.transform;
        var direction = camera.position - m_dogsRoot.position; 
        var rotation = Quaternion.LookRotation(direction);
        var euler = rotation.eulerAngles;

        var angleX = euler.x;
        var angleY = isFirstTime ?  euler.y + 180.0f : euler.y;

        rotation = Quaternion.Euler(angleX, angleY, camera.rotation.z - 90.0f);
        m_dogsRoot.rotation = rotation;
    }

    /// <summary>
    /// Sends the leave request and then raises EventGameFinished, which BlackJackView handles by
    /// loading the main scene.
    /// </summary>
    private void OnExitClick(Vector2 position)
    {
        var desc = CommandsCacher.GetDesc<CmdLeaveBlackJackGameDesc>();
        MainManager.Instance.MultiplayerManager.Send(desc);

        EventGameFinished.SafeInvoke();
    }

    /// <summary>
    /// The first tap does the one-time setup: it shows the panels for the seats in play and the
    /// buttons, places the scene and reports placement to the server. Later taps re-place the scene
    /// only when ArbiTrack is not tracking.
    /// </summary>
    private void OnScreenTapped(Vector2 position)
    {
        if (m_isDogsPlaced)
        {
            if (m_kudan.ArbiTrackIsTracking())
            {
                return;
            }

            PlaceMarkerlessKudanObjet(false);
        }
        else
        {
            m_isDogsPlaced = true;
            m_sittingText.gameObject.SetActive(false);
            for (int i = 0; i < m_playersStats.Length; ++i)
            {
                m_playersStats[i].gameObject.SetActive(i < m_players.Count);
            }
            m_throwDiceButton.gameObject.SetActive(true);
            m_skipThrowDiceButton.gameObject.SetActive(true);
            UpdateButtonInteractability();
            PlaceMarkerlessKudanObjet(true);
            
            var sitPlacedDesc = CommandsCacher.GetDesc<CmdBlackJackSitPlacedDesc>();
            MainManager.Instance.MultiplayerManager.Send(sitPlacedDesc);
        }
    }

    /// <summary>
    /// Only sends the request; the throw is applied, and the buttons disabled, when the answer
    /// arrives.
    /// </summary>
    private void OnThrowDicesButtonClicked()
    {
        var desc = CommandsCacher.GetDesc<CmdThrowBlackJackDicesDesc>();
        desc.IsSkip = false;
        MainManager.Instance.MultiplayerManager.Send(desc);
    }

    /// <summary>
    /// Both buttons are disabled immediately, then the request is sent flagged as a skip.
    /// </summary>
    private void OnSkipThrowDicesButtonClicked()
    {
        m_throwDiceButton.interactable = false;
        m_skipThrowDiceButton.interactable = false;

        var desc = CommandsCacher.GetDesc<CmdThrowBlackJackDicesDesc>();
        desc.IsSkip = true;
        MainManager.Instance.MultiplayerManager.Send(desc);
    }

    private void OnDiceThrew(int val)
    {
        m_throwDiceResult.gameObject.SetActive(true);
        m_throwDiceResult.text = val.ToString();
    }

    private void OnDicesThrew(int firstVal, int secondVal)
    {
        m_throwDiceResult.gameObject.SetActive(true);
        m_throwDiceResult.text = string.Format("{0} : {1}", firstVal, secondVal);
    }

    /// <summary>
    /// Counts placement answers; once one has arrived per seat, the handler unsubscribes itself and
    /// m_isSitting is cleared.
    /// </summary>
    private void OnBlackJackSitPlacedAnswer(CmdBlackJackSitPlacedAnswerDesc answer)
    {
        ++m_sitCount;
        if (m_sitCount == m_players.Count)
        {
            CmdBlackJackSitPlacedAnswer.EventExecute -= OnBlackJackSitPlacedAnswer;
            m_isSitting = false;
        }
    }

    /// <summary>
    /// The seat to update comes from m_rules.PlayerTurn, not from the answer. EventStarted fires on
    /// Turn 0 and EventRoundStarted fires on seat 0, both before the value is applied.
    /// </summary>
    private void OnThrowBlackJackDicesAnswer(CmdThrowBlackJackDicesAnswerDesc answer)
    {
        m_throwDiceButton.interactable = false;
        m_skipThrowDiceButton.interactable = false;
        
        var player = m_players[m_rules.PlayerTurn];
        if (m_rules.Turn == 0)
        {
            EventStarted.SafeInvoke();
        }
        if (m_rules.PlayerTurn == 0)
        {
            EventRoundStarted.SafeInvoke();
        }

        // -1 marks a missing result: FirstResult -1 is a skip and SecondResult -1 a single die.
        // For example, 4 and -1 adds one die of 4, while 3 and 5 adds a pair.
        if (answer.FirstResult == -1) // skip
        {
            player.SkipDiceValue();
        }
        else if (answer.SecondResult == -1)
        {
            player.AddDiceValue(answer.FirstResult);
        }
        else
        {
            player.AddDicesValue(answer.FirstResult, answer.SecondResult);
        }
        // Advances through the setter so that a round end is signalled.
        Turn++;

        // Passes over seats already finished so that PlayerTurn lands on one still playing,
        // stopping once the rules report the round ended with the match finished.
        while (!m_rules.IsRoundEndAndMatchFinished)
        {
            var nextPlayer = m_players[m_rules.PlayerTurn];
            if (nextPlayer.IsFinished)
            {
                Turn++;
                continue;
            }
            break;
        }
        
        if (m_rules.IsMatchFinished)
        {
            OnFinished();
        }
        else
        {
            UpdateButtonInteractability();
        }
    }
}
