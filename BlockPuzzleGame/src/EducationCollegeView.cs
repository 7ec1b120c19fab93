using WelmeTix;
using UnityEngine;

/// <summary>
/// Меню колледжа.
/// </summary>
public class EducationCollegeView : EducationInstitutionView
{
	/// <summary>
	/// Сообщение о недостаточном уровне.
	/// </summary>
	protected override MessageBoardType NotEnoughLevelMessage
	{
		get
		{
			return MessageBoardType.EducationNotEnoughLevelCollege;
		}
	}

	/// <summary>
	/// Комбинированный кубик.
	/// </summary>
	[SerializeField]
	private EducationThing m_comboThing;
	
	/// <summary>
	/// Подготовить меню.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Сбросить все настройки к значениям по умолчанию.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();

		m_comboThing = null;
	}

	/// <summary>
	/// Проверить, можно ли выбрать стикер обучения.
	/// </summary>
	/// <param name="thing">Стикер для изучения.</param>
	/// <returns>Можно ли открывать стикер.</returns>
	protected override bool EducationStickerValidator(EducationThing thing)
	{
		// The base level check runs first, so a too-low level shows only its own message.
		var result = base.EducationStickerValidator(thing);

		if (!result)
		{
			return false;
		}

		// Проверка, что все части танца уже изучены
		if (thing == m_comboThing)
		{
			// The combo card is allowed only when every dance-part key word is already learnt; the
			// first unlearnt one shows a message and blocks it.
			var keyWords = SingletonManual<MainManager>.Instance.AnimalInfo.KeyWords;
			foreach (var keyWord in keyWords)
			{
				if (keyWord.WordType.IsDancePart() &&
					!keyWord.IsLeart)
				{
					SingletonManual<MessageBoardManager>.Instance.Show(
						MessageBoardType.EducationNeedLearnPrevious, (System.Action)null, null);
					return false;
				}
			}
		}

		return true;
	}
}
