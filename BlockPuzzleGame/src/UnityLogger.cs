/// <summary>
/// Engine-side Logger writing to the Unity console.
/// </summary>
public class UnityLogger : WelmeTix.Logger
{
    protected override void LogMsg(string message)
    {
        UnityEngine.Debug.Log(message);
    }

    protected override void LogWarningMsg(string message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    protected override void LogErrorMsg(string message)
    {
        UnityEngine.Debug.LogError(message);
    }
}
