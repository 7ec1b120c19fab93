/// <summary>
/// Методы расширения для AnimalAge
/// </summary>
public static class AnimalAgeExtentions
{
    #region f: IsYoungest

    /// <summary>
    /// Проверить, является ли фенотип самым младшим
    /// Y - True
    /// N - False
    /// </summary>
    /// <param name="_this">Фенотип</param>
    /// <returns>Самый младший?</returns>
    public static bool IsYoungest(this AnimalAge _this)
    {
        // Puppy is the lower end of the age order, so callers should check this before PrevAge.
        return _this == AnimalAge.Puppy;
    }

    #endregion

    #region f: IsOldest

    /// <summary>
    /// Проверит, является ли фенотип самым старшим
    /// Y - True
    /// N - False
    /// </summary>
    /// <param name="_this">Фенотип</param>
    /// <returns>Самый старший?</returns>
    public static bool IsOldest(this AnimalAge _this)
    {
        // Old is the upper end of the age order, so callers should check this before NextAge.
        return _this == AnimalAge.Old;
    }

    #endregion

    #region f: NextAge & PrevAge

    /// <summary>
    /// Получить следующий фенотип
    /// </summary>
    /// <param name="_this">Фенотип</param>
    /// <returns>Следующий фенотип</returns>
    public static AnimalAge NextAge(this AnimalAge _this)
    {
        // This relies on the AnimalAge values being consecutive; on Old it returns an undefined
        // enum value and does not throw.
        return (AnimalAge)((int)_this + 1);
    }

    /// <summary>
    /// Получить предыдущий фенотип
    /// </summary>
    /// <param name="_this">Фенотип</param>
    /// <returns>Предыдущий фенотип</returns>
    public static AnimalAge PrevAge(this AnimalAge _this)
    {
        // On Puppy this returns an undefined enum value without throwing, so check IsYoungest
        // first.
        return (AnimalAge)((int)_this - 1);
    }

    #endregion

    #region f: ToPermanentPotion

    /// <summary>
    /// Перевести фенотип в постоянный
    /// </summary>
    /// <param name="_this">Фенотип</param>
    /// <returns>Тип зелья, которое будет фиксировать данный фенотип</returns>
    /// <exception cref="System.Exception">Неизвестный фенотип</exception>
    public static PotionType ToPermanentPotion(this AnimalAge _this)
    {
        // This is the inverse of PotionType.PermanentToAge.
        switch (_this)
        {
            case AnimalAge.Puppy:
                return PotionType.TransformAgePermanentPuppy;

            case AnimalAge.Teenager:
                return PotionType.TransformAgePermanentTeenager;

            case AnimalAge.Adult:
                return PotionType.TransformAgePermanentAdult;

            case AnimalAge.Old:
                return PotionType.TransformAgePermanentOld;

            default:
                throw new System.Exception($"Unknown age {_this}");
        }
    }

    #endregion
}
