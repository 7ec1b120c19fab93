/// <summary>
/// Методы расширения для AnimalSex
/// </summary>
public static class AnimalSexExtentions
{
    /// <summary>
    /// Проверяет, совместимы ли эти полы
    /// </summary>
    /// <param name="comp">Заданный пол</param>
    /// <returns>Результат проверки</returns>
    public static bool IsCompatible(this AnimalSex _this, AnimalSex comp)
    {
        // Если _this = любой пол - всегда True
        if (_this == AnimalSex.Unisex)
        {
            // Unisex on either side matches any sex, so Base clothing fits every animal.
            return true;
        }

        // Если comp = любой пол - всегда True
        if (comp == AnimalSex.Unisex)
        {
            return true;
        }

        // Любой другой вариант просто проверяем на равенство
        return _this == comp;
    }
}
