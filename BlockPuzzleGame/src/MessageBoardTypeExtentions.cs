/// <summary>
/// Maps board types to the disease they describe.
/// </summary>
public static class MessageBoardTypeExtentions
{
    #region Methods
    public static DiseaseType ToDiseaseType(this MessageBoardType _this)
    {
        switch(_this)
        {
            case MessageBoardType.DiseaseOvereatInfo:
                return DiseaseType.Overeating;
        }

        // Every board type other than DiseaseOvereatInfo maps to None.
        return DiseaseType.None;
    }
    #endregion
}
