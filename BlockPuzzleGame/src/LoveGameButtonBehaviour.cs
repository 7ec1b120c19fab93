/*
 * Shows on a button how many players of the opposite sex are waiting in the love game, and loads
 * that game's scene when the button is pressed. While connected, Update sends one waiters request
 * at a time. The answer handler displays the count and schedules the next request ten seconds
 * later.
 */
using WelmeTix;
using GalveDor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using TorroRo;

public class LoveGameButtonBehaviour : MonoBehaviour
{
    const int LoveGameCheckDelay = 10;

    [SerializeField]
    Button m_button;
    [SerializeField]
    Text m_buttonText;

    [SerializeField]
    string m_gameSceneName = "LoveGame";

    /// <summary>
    /// Starts at MinValue so the first request goes out on the first connected frame.
    /// </summary>
    System.DateTime m_loveGameGetNextResult = System.DateTime.MinValue;

    protected void Awake()
    {
        m_button.onClick.AddListener(OnButtonClicked);
    }

    protected void OnDestroy()
    {
        m_button.onClick.RemoveListener(OnButtonClicked);
        CmdGetLoveGameWaitersAnswer.EventExecute -= OnGetLoveGameWaitersAnswer;
    }

    protected void Update()
    {
        if (MainManager.Instance.MultiplayerManager.IsConnectedToHost)
        {
            if (DateTimeEx.UtcNow > m_loveGameGetNextResult)
            {
                CmdGetLoveGameWaitersAnswer.EventExecute += OnGetLoveGameWaitersAnswer;
                CmdGetLoveGameWaitersDesc getWaitersCount = CommandsCacher.GetDesc<CmdGetLoveGameWaitersDesc>();
                getWaitersCount.Sex = MainManager.Instance.MultiplayerManager.Session.Sex.ToOpposite();
                MainManager.Instance.MultiplayerManager.Send(getWaitersCount);
                // MaxValue blocks further requests until OnGetLoveGameWaitersAnswer, which also
                // removes its own subscription, sets the next time.
                m_loveGameGetNextResult = System.DateTime.MaxValue;
            }
        }
    }

	protected void Reset()
	{
		m_button = null;
		m_buttonText = null;
		m_gameSceneName = "LoveGame";
	}

    void OnButtonClicked()
    {
        SceneManager.LoadScene(m_gameSceneName);
    }

    void OnGetLoveGameWaitersAnswer(CmdGetLoveGameWaitersAnswerDesc answer)
    {
        CmdGetLoveGameWaitersAnswer.EventExecute -= OnGetLoveGameWaitersAnswer;

        m_buttonText.text = answer.Count.ToString();
        m_loveGameGetNextResult = DateTimeEx.UtcNow.AddSeconds(LoveGameCheckDelay);
    }
}
