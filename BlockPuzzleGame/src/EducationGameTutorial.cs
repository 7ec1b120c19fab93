using UnityEngine;
using System.Collections;
using WelmeTix;
using UnityEngine.UI;

// ----------------------------------------------------------------------------
// Description:
//    This class presents education something game logic
// ----------------------------------------------------------------------------
public class EducationGameTutorial : MonoBehaviour
{
	// --- Variables ---
	[SerializeField]
	private GameObject m_root;
	[SerializeField]
	private TutorialSticker m_sticker;
	[SerializeField]
	private AnimalSpeechRecognizer m_recognizer;
	[SerializeField]
	private Button m_skipButton;
	[SerializeField]
	private GameMenuUI m_gameMenu;
	[SerializeField]
	private RectTransform m_micro;

	private string m_checkPhrase = string.Empty;
	private string m_wrongWordPhrase = string.Empty;
	private string m_congratulationPhrase = string.Empty;
	private string m_finishTutorPhrase = string.Empty;
	private KeyWordType m_leartWord = KeyWordType.None;
	private bool m_isFinishPhraseShown = false;
	// --- Methods ---
	// System ------------------
	protected void Awake()
	{
		m_skipButton.onClick.AddListener(OnSkipButtonPressed);
		// Subscribed before the checks below, so a tutorial that disables itself here still hears
		// the recognizer and can be reactivated by OnRecognitionStarted.
		m_recognizer.EventRecognitionStarted += OnRecognitionStarted;
		// Help to avoid bugs
		m_leartWord = MainManager.Instance.TutorialStateInfo.LearntEducationWordType;
		// No word was learnt in the nursery, or that step was skipped: nothing to teach. Otherwise
		// the root stays hidden until Start has built the phrases.
		if (m_leartWord.IsNone() || 
		    MainManager.Instance.TutorialStateInfo.IsNurseryEducationSkipped)
		{
			gameObject.SetActive(false);
		}
		else
		{
			m_root.SetActive(false);
		}
	}
	
	protected void Start()
	{
		var wordInfo = MainManager.Instance.AnimalInfo.GetKeyWord(m_leartWord);
		
		// 1. Check the mic
		m_checkPhrase = LocalizationService.Instance.GetTextByKey("educTutor_1");
		// The localized text takes the user's word as {0}; a higher placeholder index would throw
		// a FormatException.
		m_checkPhrase = string.Format(m_checkPhrase, wordInfo.UserWord);
		// 2. Wrong word
		m_wrongWordPhrase = LocalizationService.Instance.GetTextByKey("educTutor_2");
		m_wrongWordPhrase = string.Format(m_wrongWordPhrase, wordInfo.UserWord);
		// 3. Accepted a sticker
		m_congratulationPhrase = LocalizationService.Instance.GetTextByKey("educTutor_3");
		// 5. Finish tut. skipping
		m_finishTutorPhrase = LocalizationService.Instance.GetTextByKey("educTutor_7");
		m_finishTutorPhrase = string.Format(m_finishTutorPhrase, wordInfo.UserWord);
		
		m_root.SetActive(true);
		StartCoroutine(ToggleSkipButton());
		m_gameMenu.EventWordRecognized += OnWordRecognized;
		m_recognizer.EventWordRecognizeFailed += OnWordRecognitionFailed;
		
		m_sticker.AddActiveObject(m_micro);
		m_sticker.IsShadingEnable = true;
		m_sticker.StickerText = m_isFinishPhraseShown ? m_finishTutorPhrase : m_checkPhrase;
	}
	
	protected void OnDestroy()
	{
		m_skipButton.onClick.RemoveListener(OnSkipButtonPressed);
		m_sticker.EventStickerAccepted -= OnStickerAccepted;
		m_recognizer.EventWordRecognizeFailed -= OnWordRecognitionFailed;
		m_recognizer.EventRecognitionStarted -= OnRecognitionStarted;
		m_gameMenu.EventWordRecognized -= OnWordRecognized;
	}
	
	protected void Reset()
	{
		m_root = null;
		m_sticker = null;
		m_recognizer = null;
		m_skipButton = null;
		m_gameMenu = null;
		m_micro = null;
		
		m_checkPhrase = string.Empty;
		m_wrongWordPhrase = null;
		
		m_congratulationPhrase = string.Empty;
	}
	// Logic -------------------
	private void OnWordRecognized(KeyWordType word)
	{
		// Only the learnt word completes the step; any other word shows the retry phrase.
		if (word == m_leartWord)
		{
			m_recognizer.EventWordRecognizeFailed -= OnWordRecognitionFailed;
			m_gameMenu.EventWordRecognized -= OnWordRecognized;
			
			m_sticker.RemoveActiveObject(m_micro);
			m_sticker.IsShadingEnable = false;
			m_sticker.StickerText = m_congratulationPhrase;
			// From here the skip button and a tap on the sticker both finish the tutorial through
			// OnStickerAccepted.
			m_skipButton.onClick.RemoveListener(OnSkipButtonPressed);
			m_skipButton.onClick.AddListener(OnStickerAccepted);
			m_sticker.EventStickerAccepted += OnStickerAccepted;
		}
		else
		{
			m_sticker.StickerText = m_wrongWordPhrase;
		}
	}
	
	private void OnRecognitionStarted()
	{
		// Help to avoid bugs
		if (MainManager.Instance.TutorialStateInfo.IsNurseryEducationSkipped)
		{
			// A nursery step skipped earlier is picked up on the next recognition attempt;
			// clearing the flag lets this happen once.
			m_isFinishPhraseShown = true;
			gameObject.SetActive(true);
			m_sticker.AddActiveObject(m_micro);
			m_sticker.IsShadingEnable = true;
			m_sticker.StickerText = m_finishTutorPhrase;

			MainManager.Instance.TutorialStateInfo.IsNurseryEducationSkipped = false;
		}
	}
	
	private void OnWordRecognitionFailed()
	{
		m_sticker.StickerText = m_wrongWordPhrase;
	}
	
	private void OnStickerAccepted()
	{
		AcceptSticker();
		// Cleared after AcceptSticker so completion and the analytics event still see whether this
		// run came from a skip.
		MainManager.Instance.TutorialStateInfo.IsNurseryEducationSkipped = false;
	}
	
	private void AcceptSticker()
	{
		m_sticker.EventStickerAccepted -= OnStickerAccepted;
		m_skipButton.onClick.RemoveListener(OnStickerAccepted);
		gameObject.SetActive(false);
		bool isSkipped = MainManager.Instance.TutorialStateInfo.IsNurseryEducationSkipped;
		// A skip keeps the learnt word and leaves the nursery step unfinished, so the tutorial can
		// be shown again.
		if (!isSkipped)
		{
			MainManager.Instance.TutorialStateInfo.LearntEducationWordType = KeyWordType.None;
			MainManager.Instance.TutorialStateInfo.IsNurseryEducationCompleted = true;
		}
		Singleton<AnalyticsManager>.Instance.CustomEvent("tutorial_actions", 
		                                                 "education", 
		                                                 isSkipped);
	}
	
	private void OnSkipButtonPressed()
	{
		m_recognizer.EventWordRecognizeFailed -= OnWordRecognitionFailed;
		m_gameMenu.EventWordRecognized -= OnWordRecognized;
		m_sticker.RemoveActiveObject(m_micro);
		
		// Set before AcceptSticker, which reads it to log a skip and to keep the learnt word.
		MainManager.Instance.TutorialStateInfo.IsNurseryEducationSkipped = true;
		m_recognizer.StopRecognizing();
		AcceptSticker();
	}
	// Other
	private IEnumerator ToggleSkipButton()
	{
		// Skip stays hidden for the first 5 seconds of scaled game time.
		m_skipButton.gameObject.SetActive(false);
		yield return new WaitForSeconds(5.0f);
		m_skipButton.gameObject.SetActive(true);
	}
}
