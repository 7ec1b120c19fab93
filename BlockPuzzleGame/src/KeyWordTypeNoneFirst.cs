/// <summary>
/// Contains type of any supported key word.
/// </summary>
public enum KeyWordType
{
    /// <summary>
    /// None is the default and has no behaviour mapping.
    /// </summary>
    None = 0,
    Game,
    Night,
    WC,
    Bark,
    Eat,
    Name,
    SitDown,
    GivePaw,
    Somersault,
    LieDown,
    Dance1,
    Dance2,
    Dance3,
    Dance4,
    Dance5,
    DanceFull
}
