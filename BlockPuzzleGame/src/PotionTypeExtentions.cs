/// <summary>
/// Методы расширения для PotionType
/// </summary>
public static class PotionTypeExtentions
{
    #region f: IsAgeTransform

    /// <summary>
    /// Берет ли зелье в свои рамки изменение фенотипа
    /// Y - True
    /// N - False
    /// </summary>
    /// <param name="_this">Тип зелья</param>
    /// <returns>Зелье- изменение фенотипа?</returns>
    public static bool IsAgeTransform(this PotionType _this)
    {
        // TransformCancel returns false: it undoes a transform but does not change the age itself.
        switch (_this)
        {
            case PotionType.None:
            case PotionType.HappinessHalf:
            case PotionType.HappinessFull:
            case PotionType.ChangeSkin:
            case PotionType.HealDisease:
            case PotionType.TransformCancel:
                return false;

            // Both stepwise and permanent age potions count here; IsPermanentAgeTransform narrows
            // this to the four permanent ones.
            case PotionType.TransformAgeUp:
            case PotionType.TransformAgeDown:
            case PotionType.TransformAgePermanentPuppy:
            case PotionType.TransformAgePermanentTeenager:
            case PotionType.TransformAgePermanentAdult:
            case PotionType.TransformAgePermanentOld:
                return true;

            default:
                return false;
        }
    }

    #endregion

    #region f: IsPermanentAgeTransform

    /// <summary>
    /// Определим, постоянное зелье изменения возраста?
    /// Y - Да
    /// N - Нет
    /// </summary>
    /// <param name="_this">Тип зелья</param>
    /// <returns>Постоянное зелье изменения возраста</returns>
    public static bool IsPermanentAgeTransform(this PotionType _this)
    {
        // This must stay a subset of IsAgeTransform and match the cases in PermanentToAge.
        switch (_this)
        {
            case PotionType.TransformAgePermanentPuppy:
            case PotionType.TransformAgePermanentTeenager:
            case PotionType.TransformAgePermanentAdult:
            case PotionType.TransformAgePermanentOld:
                return true;

            default:
                return false;
        }
    }

    #endregion

    #region f: PermanentToAge

    /// <summary>
    /// Перевести тип зелья в постоянный возраст
    /// </summary>
    /// <param name="potionType">Тип зелья</param>
    /// <returns>Возраст, который зелье фиксирует</returns>
    /// <exception cref="System.Exception">Не постоянное зелье</exception>
    public static AnimalAge PermanentToAge(this PotionType potionType)
    {
        // This is the inverse of AnimalAge.ToPermanentPotion; keep both tables in step. Any
        // non-permanent potion throws.
        switch (potionType)
        {
            case PotionType.TransformAgePermanentPuppy:
                return AnimalAge.Puppy;

            case PotionType.TransformAgePermanentTeenager:
                return AnimalAge.Teenager;

            case PotionType.TransformAgePermanentAdult:
                return AnimalAge.Adult;

            case PotionType.TransformAgePermanentOld:
                return AnimalAge.Old;

            default:
                throw new System.Exception($"Unsupported potion type '{potionType}'");
        }
    }

    #endregion
}
