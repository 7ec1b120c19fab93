/// <summary>
/// Методы расширения для DiseaseType
/// </summary>
public static class DiseaseTypeExtentions
{
    /// <summary>
    /// Перевести тип заболевания в состояние заболевания
    /// </summary>
    /// <param name="_this">Тип заболевания</param>
    /// <returns>Состояние заболевания</returns>
    public static DiseaseState ToDiseaseState(this DiseaseType _this)
    {
        // A type without its own case maps to Normal, so a new DiseaseType silently reads as
        // healthy until a case is added.
        switch (_this)
        {
            case DiseaseType.None:
                return DiseaseState.Normal;

            case DiseaseType.Overeating:
                return DiseaseState.Overeating;

            default:
                return DiseaseState.Normal;
        }
    }
}
