using UnityEngine;

/// <summary>
/// Проверяет права на запись во внешнее хранилище.
/// </summary>
public class AndroidLauncher : Launcher
{
	/// <summary>
	/// Вью проверки разрешений расширения.
	/// </summary>
	[SerializeField]
	private ObbPermissionCheckerView m_checkerView;

	/// <summary>
	/// Начать проверку прав.
	/// </summary>
	protected override void Awake()
	{
		// Subscribe before activation: the view's Awake may raise EventViewClosed at once when
		// permission is already granted.
		m_checkerView.EventViewClosed += OnCheckerViewClosed;
		m_checkerView.gameObject.SetActive(true);
	}

	/// <summary>
	/// Отписаться от событий.
	/// </summary>
	protected void OnDestroy()
	{
		if (m_checkerView)
		{
			m_checkerView.EventViewClosed -= OnCheckerViewClosed;
		}
	}

	/// <summary>
	/// Сбросить все настройки к значениям по умолчанию.
	/// </summary>
	protected void Reset()
	{
		m_checkerView = null;
	}

	/// <summary>
	/// При закрытии вью продолжить проверку прав.
	/// </summary>
	private void OnCheckerViewClosed()
	{
		if (m_checkerView)
		{
			// One-shot handler; unsubscribing keeps a repeated close from launching twice.
			m_checkerView.EventViewClosed -= OnCheckerViewClosed;
		}

		// The base launch runs only after the view closes, not in this Awake.
		base.Awake();
	}
}
