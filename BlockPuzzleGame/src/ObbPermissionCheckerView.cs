using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Вью проверки прав на расширения apk.
/// </summary>
public class ObbPermissionCheckerView : MonoBehaviour
{
	/// <summary>
	/// Событие при закрытии экрана.
	/// </summary>
	public event Action EventViewClosed;

	/// <summary>
	/// Симулятор проверки прав на расширения.
	/// </summary>
	[SerializeField]
	private ObbPermissionSimulator m_simulator;
	/// <summary>
	/// Корневой объект области сообщения.
	/// </summary>
	[SerializeField]
	private GameObject m_messageRoot;
	/// <summary>
	/// Текст сообщения.
	/// </summary>
	[SerializeField]
	private Text m_messageText;
	/// <summary>
	/// Текст кнопки.
	/// </summary>
	[SerializeField]
	private Text m_buttonText;
	/// <summary>
	/// Кнопка.
	/// </summary>
	[SerializeField]
	private Button m_button;

	/// <summary>
	/// Тексты сообщений по языкам.
	/// </summary>
	private readonly Dictionary<SystemLanguage, string> m_messageTexts = new Dictionary<SystemLanguage, string>
	{
		{ SystemLanguage.English, "Dalrerio needs your permission to save the game progress. " +
			"If you selected ‘Always deny’ option before, " +
			"please grant the permission through Settings -> Apps - > Dalrerio" },
		{ SystemLanguage.Russian, "Dalrerio для сохранения прохождения требуется разрешение. Если ранее вы " +
			"выбрали “всегда запрещать”, то вам необходимо дать разрешение в меню " +
			"Системные настройки -> Приложения -> Dalrerio" },
	};

	/// <summary>
	/// Тексты кнопок по языкам.
	/// </summary>
	private readonly Dictionary<SystemLanguage, string> m_buttonTexts = new Dictionary<SystemLanguage, string>
	{
		{ SystemLanguage.English, "OK" },
		{ SystemLanguage.Russian, "Хорошо" },
	};

	/// <summary>
	/// Провести иниициализцию.
	/// </summary>
	protected void Awake()
	{
		// TryInit is called here because this Awake may run before the simulator's own Awake.
		m_simulator.TryInit();

		m_messageRoot.gameObject.SetActive(false);

		// With permission already granted, the view hides and closes straight away and the message
		// is never shown.
		if (m_simulator.IsObbPermission)
		{
			gameObject.SetActive(false);
			EventViewClosed.SafeInvoke();
		}
	}
	

	/// <summary>
	/// Начать работу со сцены
	/// </summary>
	protected void Start()
	{
		// English is the fallback for any system language without a message; both dictionaries
		// must hold the same keys or the button lookup throws.
		var language = SystemLanguage.English;
		if (m_messageTexts.ContainsKey(Application.systemLanguage))
		{
			language = Application.systemLanguage;
		}

		m_messageText.text = m_messageTexts[language];
		m_buttonText.text = m_buttonTexts[language];
		m_button.onClick.AddListener(OnButtonClicked);
		m_messageRoot.gameObject.SetActive(true);
	}

	/// <summary>
	/// Отписаться от событий симулятора и кнопки.
	/// </summary>
	protected void OnDestroy()
	{
		m_simulator.EventObbPermissionGained -= OnObbPermissionGranted;

		m_button.onClick.RemoveListener(OnButtonClicked);
	}

	/// <summary>
	/// Сбросить все настройки к значениям по умолчанию.
	/// </summary>
	protected void Reset()
	{
		m_simulator = null;
		m_messageRoot = null;
		m_messageText = null;
		m_button = null;
	}

	/// <summary>
	/// При нажатии на кнопку посылается запрос о срашивании прав.
	/// </summary>
	private void OnButtonClicked()
	{
		m_messageRoot.gameObject.SetActive(false);
		// Subscribed per request and removed in the handler, so each answer is handled once.
		m_simulator.EventObbPermissionGained += OnObbPermissionGranted;
		m_simulator.AskObbPermission();
	}

	/// <summary>
	/// При получении или отказе в разрешении.
	/// </summary>
	/// <param name="isGranted">Предоставлены ли права.</param>
	private void OnObbPermissionGranted(bool isGranted)
	{
		m_simulator.EventObbPermissionGained -= OnObbPermissionGranted;

		if (isGranted)
		{
			EventViewClosed.SafeInvoke();
		}
		else
		{
			// On refusal the message shows again so the player can retry with the button.
			m_messageRoot.gameObject.SetActive(true);
		}
	}
}
