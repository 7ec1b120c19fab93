/// <summary>
/// The store Profile saves through: Unity PlayerPrefs, values kept as they are.
/// </summary>
public class PlayerPrefsUnityObfImpl : PlayerPrefsUnityImpl
{
}
