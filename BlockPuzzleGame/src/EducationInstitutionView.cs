using System;
using System.Linq;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Меню учебного заведения.
/// </summary>
public class EducationInstitutionView : MonoBehaviour
{
	/// <summary>
	/// Событие начала блокировки интерфейса.
	/// </summary>
	public event Action EventBlockStarted;

	/// <summary>
	/// Событие окончания блокировки интерфейса.
	/// </summary>
	public event Action EventBlockEnded;

	/// <summary>
	/// Событие нажатия на кнопку назад.
	/// </summary>
	public event Action EventBackButtonClicked;

	/// <summary>
	/// Событие выбора стикера героя.
	/// </summary>
	public event Action<KeyWordType> EventStickerSelected;

	/// <summary>
	/// Событие закрытия окна.
	/// </summary>
	public event Action EventClosed;

	/// <summary>
	/// Событие распознавания слова.
	/// </summary>
	public event Action<string> EventWordRecognized;

	/// <summary>
	/// Событие нераспознавания слова.
	/// </summary>
	public event Action EventWordRecognitionFailed;
	
	/// <summary>
	/// Событие конца анимации исчезновения.
	/// </summary>
	public event Action EventDisapearanceFinished;

	/// <summary>
	/// Выбран ли хотя бы один кубик.
	/// </summary>
	protected bool IsAnyCubeSelected
	{
		get
		{
			// A card counts as selected while its closing animation still runs, so the back button
			// and screen taps keep treating it as open until it finishes.
			if (m_selectedSticker != null)
			{
				return true;
			}

			if (IsCubeDeselectionAnimation)
			{
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Сообщение о недостаточном уровне.
	/// </summary>
	protected virtual MessageBoardType NotEnoughLevelMessage
	{
		get
		{
			return MessageBoardType.Unknown;
		}
	}

	/// <summary>
	/// Анимацматор.
	/// </summary>
	[SerializeField]
	private Animator m_animator;
	/// <summary>
	/// Кнопка назад.
	/// </summary>
	[SerializeField]
	private Button m_backButton;
	/// <summary>
	/// Кубики.
	/// </summary>
	[SerializeField]
	private EducationThing[] m_stickers = new EducationThing[0];
	/// <summary>
	/// Распознователь речи.
	/// </summary>
	[SerializeField]
	private AnimalSpeechRecognizer m_recognizer;
	/// <summary>
	/// Экранная кнопка для скрытия распознавателя.
	/// </summary>
	[SerializeField]
	private Button m_backCatcher;
	/// <summary>
	/// Галочка распознавания слова.
	/// </summary>
	[SerializeField]
	private Image m_checkMark;
	/// <summary>
	/// Требуемый уровень.
	/// </summary>
	[SerializeField]
	private int m_requiredLevel = 5;

	/// <summary>
	/// Кубик, который выбран сейчас.
	/// </summary>
	private EducationThing m_selectedSticker;

	/// <summary>
	/// Название анимации.
	/// </summary>
	private const string MoveLeftName = "MoveLeft";
	/// <summary>
	/// Название анимации.
	/// </summary>
	private const string MoveRightName = "MoveRight";
	/// <summary>
	/// Название анимации.
	/// </summary>
	private const string MoveFromLeftName = "MoveFromLeft";
	/// <summary>
	/// Название анимации.
	/// </summary>
	private const string MoveFromRightName = "MoveFromRight";

	/// <summary>
	/// В данный момент выделяется стикер.
	/// </summary>
	private bool IsCubeSelectionAnimation
	{
		get; set;
	}

	/// <summary>
	/// В данный момент отдыляется стикер.
	/// </summary>
	private bool IsCubeDeselectionAnimation
	{
		get; set;
	}

	/// <summary>
	/// В данный момент распознается слово.
	/// </summary>
	private bool IsRecognizingWordRightNow
	{
		get; set;
	}

	/// <summary>
	/// Можно ли спрятать меню стикера.
	/// </summary>
	private bool IsCanDeselectCube
	{
		// Screen taps may close the card only when it is fully open and no recognition is running.
		get
		{
			if (!IsAnyCubeSelected)
			{
				return false;
			}

			if (IsCubeSelectionAnimation)
			{
				return false;
			}

			if (IsCubeDeselectionAnimation)
			{
				return false;
			}

			if (IsRecognizingWordRightNow)
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Сохранить слово правильного произношения.
	/// </summary>
	public void SaveUserWord()
	{
		var wasSaved = false;

		foreach (var thing in m_stickers)
		{
			// Every card is asked to save, not only the selected one; |= ensures no call is
			// skipped.
			wasSaved |= thing.SaveUserWord();
		}

		if (wasSaved)
		{
			// The education warning is turned off after at least one word has been saved.
			SingletonManual<Profile>.Instance.TutorialSettings.IsNeedShowEducationWarning = false;
		}
	}

	/// <summary>
	/// Проиграть анимацию появления слева направо.
	/// </summary>
	public void PlayLeftToRightAppearance()
	{
		m_animator.SetTrigger(MoveFromLeftName);
		// The back catcher blocks input for the whole transition; FinishAppearance turns it off.
		m_backCatcher.gameObject.SetActive(true);
	}

	/// <summary>
	/// Проиграть анимацию появления справа налево.
	/// </summary>
	public void PlayRightToLeftAppearance()
	{
		m_animator.SetTrigger(MoveFromRightName);
		m_backCatcher.gameObject.SetActive(true);
	}

	/// <summary>
	/// Проиграть анимацию исчезновения слева направо.
	/// </summary>
	public void PlayLeftToRightDisappearance()
	{
		m_animator.SetTrigger(MoveRightName);
		m_backCatcher.gameObject.SetActive(true);
	}

	/// <summary>
	/// Проиграть анимацию исчезновения справа налево.
	/// </summary>
	public void PlayRightToLeftDisappearance()
	{
		m_animator.SetTrigger(MoveLeftName);
		m_backCatcher.gameObject.SetActive(true);
	}

	/// <summary>
	/// Закончить анимацию появления.
	/// </summary>
	public void FinishAppearance()
	{
		m_backCatcher.gameObject.SetActive(false);
	}

	/// <summary>
	/// Отдыслеить кубик.
	/// </summary>
	public virtual void DeselectCube()
	{
		m_checkMark.gameObject.SetActive(false);

		CloseSelectedCube();
		// The reference is cleared even when no card was selected; the selection-animation flag is
		// left untouched.
		if (m_selectedSticker)
		{
			m_selectedSticker.Deselect();
		}
		m_selectedSticker = null;
		// Stays true until the card's EventDeselectFinished reaches OnStickerDeselectFinished.
		IsCubeDeselectionAnimation = true;
	}

	/// <summary>
	/// Немедленно закрыть меню кубика.
	/// </summary>
	public virtual void DeselectCubeImmediate()
	{
		CloseSelectedCube();
		if (m_selectedSticker)
		{
			m_selectedSticker.Deselect();
		}
		m_selectedSticker = null;
		// Runs the finish handler directly, so words are saved and cards unlocked without waiting
		// for an animation.
		OnStickerDeselectFinished();
		foreach (var sticker in m_stickers)
		{
			sticker.ResetAnimaton();
		}
	}

	/// <summary>
	/// Подготовить меню.
	/// </summary>
	protected virtual void Awake()
	{
		foreach (var sticker in m_stickers)
		{
			// Every card asks this view before it can open, so level and combo checks apply to
			// each one.
			sticker.ValidationFunction = EducationStickerValidator;
			sticker.EventThingSelected += OnStickerSelected;
			sticker.EventSelectFinished += OnStickerSelectFinished;
			sticker.EventDeselectFinished += OnStickerDeselectFinished;
		}

		m_checkMark.gameObject.SetActive(false);
	}

	/// <summary>
	/// Очистить ссылки.
	/// </summary>
	protected void OnDestroy()
	{
		foreach (var sticker in m_stickers)
		{
			sticker.ValidationFunction = null;
			sticker.EventDeselectFinished -= OnStickerDeselectFinished;
			sticker.EventSelectFinished -= OnStickerSelectFinished;
			sticker.EventThingSelected -= OnStickerSelected;
		}
	}

	/// <summary>
	/// Подписаться на события.
	/// </summary>
	protected void OnEnable()
	{
		m_recognizer.EventWordRecognized += OnWordRecognized;
		m_recognizer.EventWordRecognizeFailed += OnWordRecognizeFailed;
		m_recognizer.EventRecognitionStarted += OnRecognitionStarted;

		// Recognition stays off until a card finishes opening and the player has enough bones.
		m_recognizer.IsInteractable = false;

		m_backButton.onClick.AddListener(OnBackButtonClicked);
		m_backCatcher.onClick.AddListener(OnScreenClicked);

		m_backCatcher.gameObject.SetActive(false);
		m_checkMark.gameObject.SetActive(false);
	}

	/// <summary>
	/// Отписаться от событий.
	/// </summary>
	protected void OnDisable()
	{
		m_backCatcher.onClick.RemoveListener(OnScreenClicked);
		m_backButton.onClick.RemoveListener(OnBackButtonClicked);

		m_recognizer.EventRecognitionStarted -= OnRecognitionStarted;
		m_recognizer.EventWordRecognizeFailed -= OnWordRecognizeFailed;
		m_recognizer.EventWordRecognized -= OnWordRecognized;
	}

	/// <summary>
	/// Сбросить все настройки к значениям по умолчанию.
	/// </summary>
	protected virtual void Reset()
	{
		m_animator = null;
		m_stickers = new EducationThing[0];
		m_backButton = null;
		m_recognizer = null;
		m_backCatcher = null;
		m_checkMark = null;
		m_requiredLevel = 5;
	}

	/// <summary>
	/// При выборе кубика.
	/// </summary>
	/// <param name="sticker">Выбранный кубик.</param>
	protected virtual void OnStickerSelected(EducationThing sticker)
	{
		EventBlockStarted.SafeInvoke();

		m_selectedSticker = sticker;
		IsCubeSelectionAnimation = true;
		m_backCatcher.gameObject.SetActive(true);

		// All cards are locked during selection and unlocked only when deselection finishes.
		foreach (var thing in m_stickers)
		{
			thing.IsInteractable = false;
		}
	}

	/// <summary>
	/// Проверяет можно ли сейчас выбрать объект обучения.
	/// </summary>
	/// <param name="thing">Объект обучения.</param>
	/// <returns>Можно ли объект обучения выбирать.</returns>
	protected virtual bool EducationStickerValidator(EducationThing thing)
	{
		if (m_requiredLevel > SingletonManual<MainManager>.Instance.AnimalInfo.AnimalLevel)
		{
			SingletonManual<MessageBoardManager>.Instance.Show(NotEnoughLevelMessage, (System.Action)null, null, m_requiredLevel.ToString());
			return false;
		}

		return true;
	}

	/// <summary>
	/// Спрятать распознаватель.
	/// </summary>
	private void CloseSelectedCube()
	{
		m_backCatcher.gameObject.SetActive(false);
		m_recognizer.IsInteractable = false;
	}

	/// <summary>
	/// Проверить, есть ли уже такое слово.
	/// </summary>
	/// <param name="word">Слово.</param>
	/// <returns>Есть такое или нет.</returns>
	private bool IsWordAlreadyBinded(string word)
	{
		return SingletonManual<MainManager>.Instance.AnimalInfo.KeyWords.Any(keyWord => keyWord.UserWord == word);
	}

	/// <summary>
	/// При успешном выборе одного из кубиков.
	/// </summary>
	private void OnStickerSelectFinished()
	{
		// Recognition is enabled only when the bone count covers the price of the selected card.
		m_recognizer.IsInteractable = SingletonManual<MainManager>.Instance.AnimalInfo.BonesCount >= m_selectedSticker.BonesPrice;
		IsCubeSelectionAnimation = false;
		EventStickerSelected.SafeInvoke(m_selectedSticker.KeyWordType);
	}

	/// <summary>
	/// При закончившемся закрытии окошка кубика.
	/// </summary>
	private void OnStickerDeselectFinished()
	{
		// Saving happens before the cards unlock, so a new selection cannot begin before the
		// previous word is stored.
		SaveUserWord();
		IsCubeDeselectionAnimation = false;
		foreach (var thing in m_stickers)
		{
			thing.IsInteractable = true;
		}
		EventBlockEnded.SafeInvoke();
	}

	/// <summary>
	/// При начале распознавания слова.
	/// </summary>
	private void OnRecognitionStarted()
	{
		IsRecognizingWordRightNow = true;
	}

	/// <summary>
	/// При распознавании слова.
	/// </summary>
	/// <param name="word">Слово.</param>
	private void OnWordRecognized(string word)
	{
		// Results arriving without a started recognition are ignored.
		if (!IsRecognizingWordRightNow)
		{
			return;
		}

		// A word already bound to another card is rejected; repeating the selected card's own word
		// is accepted.
		if (IsWordAlreadyBinded(word) && (m_selectedSticker.KeyWordInfo.UserWord != word))
		{
			EventWordRecognitionFailed.SafeInvoke();
		}
		else
		{
			m_selectedSticker.UserWord = word;
			m_selectedSticker.RememberUserWord(word);
			m_checkMark.gameObject.SetActive(true);
			EventWordRecognized.SafeInvoke(word);
		}

		// Cleared on both branches so the back button and screen taps work again.
		IsRecognizingWordRightNow = false;
	}

	/// <summary>
	/// При нераспознавании слова.
	/// </summary>
	private void OnWordRecognizeFailed()
	{
		IsRecognizingWordRightNow = false;
		EventWordRecognitionFailed.SafeInvoke();
	}

	/// <summary>
	/// При нажатии назад в окне.
	/// </summary>
	private void OnBackButtonClicked()
	{
		// Back first stops an active recognition, then closes an open card, and only with nothing
		// open saves the profile and closes the window.
		if (IsRecognizingWordRightNow)
		{
			m_recognizer.StopRecognizing();
		}
		else if (IsAnyCubeSelected)
		{
			if (IsCubeSelectionAnimation)
			{
				// Back is ignored while a card is opening, so the open and close animations do not
				// overlap.
				return;
			}

			DeselectCube();
			EventBackButtonClicked.SafeInvoke();
		}
		else
		{
			SingletonManual<Profile>.Instance.Save();
			EventClosed.SafeInvoke();
		}
	}

	/// <summary>
	/// При нажатии на экран.
	/// </summary>
	private void OnScreenClicked()
	{
		if (!IsCanDeselectCube)
		{
			return;
		}

		DeselectCube();
	}

	/// <summary>
	/// При завершении анимации исчезновения.
	/// </summary>
	private void OnDisapearenceFinished()
	{
		gameObject.SetActive(false);
		EventDisapearanceFinished.SafeInvoke();
	}
}
