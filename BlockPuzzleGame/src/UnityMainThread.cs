using System.Collections;
using UnityEngine;

/// <summary>
/// Engine-side MainThread: a hidden runner kept across scene loads runs the queued actions and the
/// UnityTicker every frame, and hosts coroutines for classes that are not components.
/// </summary>
public class UnityMainThread : WelmeTix.MainThread
{
    private static Runner s_runner;

    protected override void Init()
    {
        base.Init();
        GetRunner();
    }

    public static void CallCoroutine(IEnumerator routine)
    {
        GetRunner().StartCoroutine(routine);
    }

    /// <summary>
    /// Stops the coroutine started with this same enumerator.
    /// </summary>
    public static void CancelCoroutine(IEnumerator routine)
    {
        if (s_runner != null)
        {
            s_runner.StopCoroutine(routine);
        }
    }

    private static Runner GetRunner()
    {
        if (s_runner == null)
        {
            var gameObject = new GameObject(typeof(UnityMainThread).Name);
            Object.DontDestroyOnLoad(gameObject);
            s_runner = gameObject.AddComponent<Runner>();
        }
        return s_runner;
    }

    private class Runner : MonoBehaviour
    {
        protected void Update()
        {
            var mainThread = Instance as UnityMainThread;
            if (mainThread != null)
            {
                mainThread.TickInternal();
            }

            var ticker = WelmeTix.Ticker.Instance as UnityTicker;
            if (ticker != null)
            {
                ticker.Tick();
            }
        }
    }
}
