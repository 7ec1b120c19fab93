/*
 * Runs the one-time start-up of the game from the first Launcher to wake, which creates the
 * MainManager and keeps this object alive across scene loads. Later Launchers remove themselves.
 * Once initialized, Unity's pause and quit callbacks are re-raised as static events. A coroutine
 * forces the screen to landscape and then back to portrait before it removes the help camera and
 * moves on to the first level.
 */
using UnityEngine;
using UnityEngine.UI;

public class Launcher : MonoBehaviour
{
    [SerializeField]
    private GameObject m_HelpCamera;

    public static event System.Action<bool> EventApplicationPaused;

    public static event System.Action EventApplicationQuit;

    [SerializeField]
    private bool m_isTest = true;
    /// <summary>
    /// Static, so it is shared by every Launcher and survives scene loads. It is set once the first
    /// Launcher has initialized.
    /// </summary>
    private static bool s_isInited;

    protected virtual void Awake()
    {
        if (s_isInited)
        {
            // Destroy(this) removes only this component, and its game object stays in the scene.
            Destroy(this);
            return;
        }

        Initialize();
    }

    protected void OnApplicationPause(bool isPause)
    {
        if (s_isInited)
        {
            // Events are forwarded only after initialization, so a pause or quit before then
            // raises nothing.
            EventApplicationPaused.SafeInvoke(isPause);
        }
    }

    protected void OnApplicationQuit()
    {
        if (s_isInited)
        {
            EventApplicationQuit.SafeInvoke();
        }
    }

    private void Initialize()
    {
        CoreStaticSettings.Init();
        // The MainManager constructor subscribes to EventApplicationPaused and
        // EventApplicationQuit, which is how pause and quit reach it.
        MainManager.Instance = new MainManager();

        // Keeping this object alive keeps the coroutine started below running across a scene load.
        DontDestroyOnLoad(gameObject);
        s_isInited = true;

        StartCoroutine(FixKudanRotation());
    }

    /// <summary>
    /// Waits four frames, requests LandscapeLeft, then waits until the orientation no longer reads
    /// Portrait. It then waits five frames, requests Portrait, and waits until the orientation no
    /// longer reads LandscapeLeft.
    /// </summary>
    private System.Collections.IEnumerator FixKudanRotation()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Screen.orientation = ScreenOrientation.LandscapeLeft;
        // The do-while always waits at least one frame, even if the orientation has already
        // changed.
        do
        {
            yield return new WaitForEndOfFrame();

        } while (Screen.orientation == ScreenOrientation.Portrait);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Screen.orientation = ScreenOrientation.Portrait;
        do
        {
            yield return new WaitForEndOfFrame();

        } while (Screen.orientation == ScreenOrientation.LandscapeLeft);

        yield return new WaitForEndOfFrame();

        if (m_HelpCamera != null)
        {
            Destroy(m_HelpCamera);
        }

        // Test mode calls SetFirstLevel. Otherwise LoadFirstLevel is called with 8f.
        if (m_isTest)
        {
            LoadManager.SetFirstLevel();
        }
        else
        {
            LoadManager.LoadFirstLevel(8f);
        }

    }
}
