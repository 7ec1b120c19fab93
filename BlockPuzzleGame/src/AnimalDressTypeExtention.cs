/// <summary>
/// Методы расширения для AnimalDressType
/// </summary>
public static class AnimalDressTypeExtention
{
    #region f: IsBase

    /// <summary>
    /// Является ли надевка базовой? (без надевки/скора на шерсти)
    /// Y - True
    /// N - False
    /// </summary>
    /// <param name="_this">Надевка на шерсти</param>
    /// <returns>Базовый?</returns>
    public static bool IsBase(this AnimalDressType _this)
    {
        // Base is the only dress with no sex and no age; GetAnimalSex returns Unisex for it.
        return _this == AnimalDressType.Base;
    }

    #endregion

    #region f: IsMale & IsFemale

    /// <summary>
    /// Является ли надевка мужской?
    /// Y - True
    /// N - False
    /// </summary>
    /// <param name="_this">Надевка на шерсти</param>
    /// <returns>Мужской?</returns>
    public static bool IsMale(this AnimalDressType _this)
    {
        // Dress ids encode sex by range: 1–499 are male and 500 and above are female. Within each
        // half, the hundreds digit gives the age.
        var num = (int)_this;
        if (num > 0 && num < 500)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Является ли надевка женской?
    /// Y - True
    /// N - False
    /// </summary>
    /// <param name="_this">Надевка на шерсти</param>
    /// <returns>Женской?</returns>
    public static bool IsFemale(this AnimalDressType _this)
    {
        // This is true for every value that is not male, so Base and values of 900 and above also
        // count as female. GetAnimalSex checks IsBase first for that reason.
        return !IsMale(_this);
    }

    #endregion

    #region f: IsPuppy

    /// <summary>
    /// Является ли надевка - надевкой щенка?
    /// Y - True
    /// N - False
    /// </summary>
    /// <param name="_this">Надевка на шерсти</param>
    /// <returns>Надевкой щенка?</returns>
    public static bool IsPuppy(this AnimalDressType _this)
    {
        var num = (int)_this;

        // Male puppy ids are 1–99 and female puppy ids are 500–599. The female ranges sit 500
        // above the male ones.
        if (num > 0 && num < 100)
        {
            return true;
        }

        if (num >= 500 && num < 600)
        {
            return true;
        }

        return false;
    }

    #endregion

    #region f: IsTeenager

    /// <summary>
    /// Является ли надевка - надевкой подростка?
    /// Y - True
    /// N - False
    /// </summary>
    /// <param name="_this">Надевка на шерсти</param>
    /// <returns>Надевкой подростка?</returns>
    public static bool IsTeenager(this AnimalDressType _this)
    {
        int num = (int)_this;

        // Teenager ids are 100–199 for male and 600–699 for female.
        if (num >= 100 && num < 200)
        {
            return true;
        }

        if (num >= 600 && num < 700)
        {
            return true;
        }

        return false;
    }

    #endregion

    #region f: IsAdult

    /// <summary>
    /// Является ли надевка - надевкой взрослого?
    /// Y - True
    /// N - False
    /// </summary>
    /// <param name="_this">Надевка на шерсти</param>
    /// <returns>Надевкой взрослого?</returns>
    public static bool IsAdult(this AnimalDressType _this)
    {
        int num = (int)_this;

        // Adult ids are 200–299 for male and 700–799 for female.
        if (num >= 200 && num < 300)
        {
            return true;
        }

        if (num >= 700 && num < 800)
        {
            return true;
        }

        return false;
    }

    #endregion

    #region f: IsOld

    /// <summary>
    /// Является ли надевка - надевкой старика?
    /// Y - True
    /// N - False
    /// </summary>
    /// <param name="_this">Надевка на шерсти</param>
    /// <returns>Надевкой старика?</returns>
    public static bool IsOld(this AnimalDressType _this)
    {
        int num = (int)_this;

        // Old ids are 300–399 for male and 800–899 for female. Values 400–499 and 900 and above
        // match no age.
        if (num >= 300 && num < 400)
        {
            return true;
        }
        if (num >= 800 && num < 900)
        {
            return true;
        }

        return false;
    }

    #endregion

    #region f: GetAnimalSex

    /// <summary>
    /// Получить пол из надевки
    /// </summary>
    /// <param name="_this">Надевка на шерсти</param>
    /// <returns>Пол</returns>
    /// <exception cref="System.Exception">Пол не определен</exception>
    public static AnimalSex GetAnimalSex(this AnimalDressType _this)
    {
        // The order matters: IsFemale is true for Base, so Base must be caught first. The final
        // throw can never be reached, because IsFemale is !IsMale.
        if (IsBase(_this))
        {
            return AnimalSex.Unisex;
        }

        if (IsMale(_this))
        {
            return AnimalSex.Male;
        }

        if (IsFemale(_this))
        {
            return AnimalSex.Female;
        }

        throw new System.Exception($"Unsupported animall dress type '{_this}'");
    }

    #endregion

    #region f: GetAnimalAge

    /// <summary>
    /// Получить фенотип из надевки на шерсти
    /// </summary>
    /// <param name="_this">Надевка на шерсти</param>
    /// <returns>Фенотип</returns>
    /// <exception cref="System.Exception">Фенотип не определен</exception>
    public static AnimalAge GetAnimalAge(this AnimalDressType _this)
    {
        // Base and any id outside the age ranges throw here, so don't call this on Base.
        if (IsPuppy(_this))
        {
            return AnimalAge.Puppy;
        }

        if (IsTeenager(_this))
        {
            return AnimalAge.Teenager;
        }

        if (IsAdult(_this))
        {
            return AnimalAge.Adult;
        }

        if (IsOld(_this))
        {
            return AnimalAge.Old;
        }

        throw new System.Exception($"Unsupported animall dress type '{_this}'");
    }

    #endregion
}
