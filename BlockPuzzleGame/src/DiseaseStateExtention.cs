/// <summary>
/// Методы расширения для DiseaseState
/// </summary>
public static class DiseaseStateExtention
{
    /// <summary>
    /// Перевести состояние заболевания в тип заболевания
    /// </summary>
    /// <param name="_this">Состояние заболевания</param>
    /// <returns>Тип заболевания</returns>
    public static DiseaseType ToDiseaseType(this DiseaseState _this)
    {
        // Any state without its own case, Healed among them, maps to DiseaseType.None, so the
        // result cannot tell a healed pet from a normal one.
        switch (_this)
        {
            case DiseaseState.Normal:
                return DiseaseType.None;

            case DiseaseState.Overeating:
                return DiseaseType.Overeating;

            default:
                return DiseaseType.None;
        }
    }

    /// <summary>
    /// Проверить, состояние заболевания- заболевание
    /// Y - True
    /// N - False
    /// </summary>
    /// <param name="_this">Состояние заболевания</param>
    /// <returns>Состояние является болезнью</returns>
    public static bool IsDisease(this DiseaseState _this)
    {
        // Only Overeating counts as a disease; a new illness state returns false until it is added
        // here.
        switch (_this)
        {
            case DiseaseState.Overeating:
                return true;

            case DiseaseState.Normal:
            case DiseaseState.Healed:
                return false;

            default:
                return false;
        }
    }

    /// <summary>
    /// Перевести состояние заболевания в тип сообщения
    /// </summary>
    /// <param name="_this">Состояние заболевания</param>
    /// <returns>Тип сообщения</returns>
    public static MessageBoardType ToMessageBoardType(this DiseaseState _this)
    {
        // Any state other than Overeating gives MessageBoardType.Unknown, which callers have to
        // treat as "nothing to show".
        switch (_this)
        {
            case DiseaseState.Overeating:
                return MessageBoardType.DiseaseOvereatInfo;

            default:
                return MessageBoardType.Unknown;
        }
    }
}
