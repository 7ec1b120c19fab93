using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Экран ожидания в мини-игре.
/// </summary>
public class MiniGameWaitingScreen : MonoBehaviour
{
	/// <summary>
	/// Текст.
	/// </summary>
	[SerializeField]
	private Text m_text;

	/// <summary>
	/// Текст.
	/// </summary>
	public string Text
	{
		set
		{
			// The three variants are built once here so Update only swaps strings; until set, all
			// three are empty.
			m_textValue1 = value + ".";
			m_textValue2 = value + "..";
			m_textValue3 = value + "...";
		}
	}

	/// <summary>
	/// Время следующего обновления текста.
	/// </summary>
	private float m_nextUpdateTime;
	/// <summary>
	/// Количество отображаемых точек.
	/// </summary>
	private int m_dotCount;
	/// <summary>
	/// Период обновления текста, в секундах.
	/// </summary>
	[SerializeField]
	private float m_dotPeriod = 1.0f;
	/// <summary>
	/// Значение текста с одной точкой.
	/// </summary>
	private string m_textValue1 = string.Empty;
	/// <summary>
	/// Значение текста с двумя точками.
	/// </summary>
	private string m_textValue2 = string.Empty;
	/// <summary>
	/// Значение текста с тремя точками.
	/// </summary>
	private string m_textValue3 = string.Empty;

	/// <summary>
	/// Проинициализировать начальное количество точек.
	/// </summary>
	protected void Awake()
	{
		m_dotCount = 0;
	}
	
	/// <summary>
	/// Обновить текст на экране.
	/// </summary>
	protected void Update()
	{
		// m_nextUpdateTime starts at zero, so the first frame shows one dot immediately.
		if (Time.time > m_nextUpdateTime)
		{
			m_dotCount++;
			// Cycles 1, 2, 3, 1, ... with one step per m_dotPeriod seconds.
			if (m_dotCount > 3)
			{
				m_dotCount = 1;
			}

			if (m_dotCount == 1)
			{
				m_text.text = m_textValue1;
			}
			else if (m_dotCount == 2)
			{
				m_text.text = m_textValue2;
			}
			else if (m_dotCount == 3)
			{
				m_text.text = m_textValue3;
			}
			
			// Scheduled from the current time, so a long frame delays the cycle instead of causing
			// catch-up steps.
			m_nextUpdateTime = Time.time + m_dotPeriod;
		}
	}

	/// <summary>
	/// Сбросить все настройки к значениям по умолчанию.
	/// </summary>
	protected void Reset()
	{
		m_dotPeriod = 1.0f;
		m_text = null;
	}
}
