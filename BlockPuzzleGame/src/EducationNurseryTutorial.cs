using UnityEngine;
using WelmeTix;
using UnityEngine.UI;

// ----------------------------------------------------------------------------
// Description:
//    This class presents education something nursery logic
// ----------------------------------------------------------------------------
public class EducationNurseryTutorial : MonoBehaviour
{
	// --- Types & Enums ---
	// Steps
	private enum TutorialStep
	{
		None = 0,
		SelectingCube,
		WaitingForWord,
		GoingToMainGame
	}
	// --- Variables ---
	[SerializeField]
	private TutorialSticker m_sticker;
	[SerializeField]
	private EducationPanel m_educPanel;
	[SerializeField]
	private EducationNurseryView m_nursery;
	[SerializeField]
	private Button m_backButton;
	[SerializeField]
	private RectTransform m_micro;
	private TutorialStep m_tutStep = TutorialStep.None;
	private GameObject m_microCopy;
	private string m_introPhrase = string.Empty;
	private string m_pressMicroPhrase = string.Empty;
	private string m_wordRecognitionFailedPhrase = string.Empty;
	private string m_successPhrase = string.Empty;
	/// <summary>
	/// Overwritten by OnCubeSelected, the only way to reach the step that stores it.
	/// </summary>
	private KeyWordType m_keyWordType = KeyWordType.Eat;
	// --- Properties ---
	public bool IsActive
	{
		// False until Start begins the tutorial, and stays false when the nursery step was already
		// completed.
		get { return m_tutStep != TutorialStep.None; }
	}
	// --- Methods ---
	// System ----------------------
	protected void Awake()
	{
		// Actions
		m_sticker.gameObject.SetActive(false);
		m_introPhrase = LocalizationService.Instance.GetTextByKey("educTutor_5");
		m_pressMicroPhrase = LocalizationService.Instance.GetTextByKey("educTutor_4");
		m_wordRecognitionFailedPhrase = LocalizationService.Instance.GetTextByKey("educTutor_6");
		m_successPhrase = LocalizationService.Instance.GetTextByKey("educTutor_3");
	}
	
	protected void Start()
	{
		if (MainManager.Instance.TutorialStateInfo.IsNurseryEducationCompleted)
		{
			gameObject.SetActive(false);
		}
		else
		{
			m_educPanel.IsSwipeAvailable = false;
			SetTutorialStep(TutorialStep.SelectingCube);
			m_backButton.onClick.AddListener(OnBackButtonClicked);
		}
	}

	protected void OnDestroy()
	{
		m_sticker.EventStickerAccepted -= OnStickerAccepted;
		m_backButton.onClick.RemoveListener(OnBackButtonClicked);
		m_nursery.EventWordRecognitionFailed -= OnWordRecognitionFailed;
		m_nursery.EventWordRecognized -= OnWordRecognized;
		m_nursery.EventStickerSelected -= OnCubeSelected;
	}
	
	protected void Reset()
	{
		m_sticker = null;
		m_educPanel = null;
		m_nursery = null;
		m_backButton = null;
		m_micro = null;
		
		m_pressMicroPhrase = string.Empty;
		m_wordRecognitionFailedPhrase = string.Empty;
		m_successPhrase = string.Empty;
	}
	// Logic ------------------------
	private void OnCubeSelected(KeyWordType wordType)
	{
		m_keyWordType = wordType;
		SetTutorialStep(TutorialStep.WaitingForWord);
	}
	
	private void OnWordRecognized(string word)
	{
		SetTutorialStep(TutorialStep.GoingToMainGame);
	}
	
	private void OnWordRecognitionFailed()
	{
		// Failures during cube selection are ignored; the text changes only after a word card was
		// picked.
		if (m_tutStep == TutorialStep.WaitingForWord ||
		    m_tutStep == TutorialStep.GoingToMainGame)
		{
			m_sticker.StickerText = m_wordRecognitionFailedPhrase;
		}
	}
	
	private void OnStickerAccepted()
	{
		// Send the message to the Main menu
		m_sticker.EventStickerAccepted -= OnStickerAccepted;
		// Everything the main game reads is set and the profile saved before the main scene is
		// loaded.
		m_nursery.SaveUserWord();
		MainManager.Instance.TutorialStateInfo.LearntEducationWordType = m_keyWordType;
		MainManager.Instance.TutorialStateInfo.IsNurseryEducationSkipped = false;
		Profile.Instance.Save();
		LoadManager.LoadLevelFromLoader(LoadManager.MainSceneName);
	}
	
	private void OnBackButtonClicked()
	{
		// Back only undoes the word step; other steps ignore it.
		if (m_tutStep == TutorialStep.WaitingForWord)
		{
			SetTutorialStep(TutorialStep.SelectingCube);
		}
	}
	
	/// <summary>
	/// Tears down the listeners of the current step before setting up the new one, so returning to
	/// a step does not subscribe its handlers twice.
	/// </summary>
	private void SetTutorialStep(TutorialStep step)
	{
		// Destroy
		switch (m_tutStep)
		{
		case TutorialStep.SelectingCube:
			m_nursery.EventStickerSelected -= OnCubeSelected;
			break;
		case TutorialStep.WaitingForWord:
			m_nursery.EventWordRecognized -= OnWordRecognized;
			m_nursery.EventWordRecognitionFailed -= OnWordRecognitionFailed;
			m_sticker.RemoveAllActiveObjects();
			// Destroy is deferred to the end of the frame, so the placeholder still holds its slot
			// while the mic gets its recorded index back.
			Destroy(m_microCopy);
			break;
		}
		// Set step
		switch (step)
		{
		case TutorialStep.SelectingCube:
			m_sticker.gameObject.SetActive(true);
			// Background image off so taps reach the word cards behind the sticker.
			m_sticker.IsBlockingEnable = false;
			m_sticker.StickerText = m_introPhrase;
			m_nursery.EventStickerSelected += OnCubeSelected;
			break;
		case TutorialStep.WaitingForWord:
			// An empty placeholder the size of the mic keeps its slot in the layout while the mic
			// is lifted onto the sticker.
			m_microCopy = new GameObject(m_micro.name + "(Copy)");
			m_microCopy.AddComponent<RectTransform>();
			var layEl = m_microCopy.AddComponent<LayoutElement>();
			layEl.preferredWidth = m_micro.sizeDelta.x;
			layEl.preferredHeight = m_micro.sizeDelta.y;
			m_microCopy.transform.SetParent(m_micro.parent);
			// Copy takes the mic's index and pushes the mic one slot later, which is the index
			// AddActiveObject records. E.g. mic at 2: copy at 2, mic at 3; after restore and
			// Destroy the mic is back at 2.
			m_microCopy.transform.SetSiblingIndex(m_micro.GetSiblingIndex());
			
			m_sticker.AddActiveObject(m_micro);
			m_sticker.IsBlockingEnable = true;
			m_sticker.IsShadingEnable = true;
			m_sticker.StickerText = m_pressMicroPhrase;
			m_nursery.EventWordRecognized += OnWordRecognized;
			m_nursery.EventWordRecognitionFailed += OnWordRecognitionFailed;
			break;
		case TutorialStep.GoingToMainGame:
			m_sticker.StickerText = m_successPhrase;
			// Blocking is still on from the word step, so a tap on the background accepts.
			m_sticker.EventStickerAccepted += OnStickerAccepted;
			break;
		}
		// Set new value
		m_tutStep = step;
	}
}
