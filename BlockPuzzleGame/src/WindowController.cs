/*
 * Opens windows by loading prefabs from Resources under Windows/, named after the WindowName
 * value, and tracks the latest one as CurrentWindow. It destroys a window when that window reports
 * closing. One-shot close callbacks can be registered per window name; they fire on that close,
 * and then a window queued with ShowNextWindow opens. A level change opens the level map after 0.2
 * seconds if no window is open and no video is recording.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using WelmeTix;
using UnityEngine;

public class WindowController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other code reaches the active controller through
    /// it.
    /// </summary>
    public static WindowController runtime;
    public WindowBehavior CurrentWindow { get; private set; }

    /// <summary>
    /// Holds a list for every WindowName, filled in Awake, so lookups never miss a key; each list
    /// is cleared after its window closes, which makes subscriptions one-shot.
    /// </summary>
    private Dictionary<WindowName, List<Action>> windowsEventer;

    const string ResourcePath = "Windows/";

    WindowName nextWindow;
    bool isNeedOpenNext;

    public void ShowNextWindow(WindowName next)
    {
        nextWindow = next;
        // The queued window opens only when the current one closes, and any direct ShowWindow call
        // cancels the queue.
        isNeedOpenNext = true;
    }

    public void CloseCurrentWindow()
    {
        if (CurrentWindow != null)
        {
            WindowClosed(CurrentWindow);
        }
    }

    public GameObject ShowWindow(WindowName windowName)
    {
        isNeedOpenNext = false;

        // For example, LevelMapPanel gives Windows/LevelMapPanel.
        var resourcePath = Path.Combine(ResourcePath, windowName.ToString());
        WindowBehavior window = null;
        try
        {
            window = (WindowBehavior)Resources.Load(resourcePath, typeof(WindowBehavior));
        }
        catch (Exception innerException)
        {
            var exceptionMessage = "Exception on loading window '" + windowName + "' at path '" + resourcePath + "'. Current scene is '" + LoadManager.CurrentScene + "'";
            throw new Exception(exceptionMessage, innerException);
        }

        WindowBehavior instance = null;
        // Shared-canvas windows become children of this controller; the others are created at the
        // scene root.
        if (window.IsSharedCanvas)
        {
            try
            {
                instance = Instantiate(window, transform);
            }
            catch (Exception innerException)
            {
                var exceptionMessage = "Exception on window '" + windowName + "' shared canvas instantination. Room transform is null '" + (transform == null) + "'";
                throw new Exception(exceptionMessage, innerException);
            }
        }
        else
        {
            try
            {
                instance = Instantiate(window);
            }
            catch (Exception innerException)
            {
                var exceptionMessage = "Exception on window '" + windowName + "' instantination";
                throw new Exception(exceptionMessage, innerException);
            }
        }

        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = Vector3.one;
        // Moved last among its siblings so it draws above earlier windows; activating it runs
        // WindowBehavior.OnEnable.
        instance.transform.SetAsLastSibling();
        instance.gameObject.SetActive(true);

        instance.OnWindowClosed += WindowClosed;
        instance.WindowName = windowName;
        // Only the latest instance is tracked; a window opened earlier is not closed here.
        CurrentWindow = instance;
        return instance.gameObject;
    }

    public void SubscrideOnWindowClose(WindowName windowName, Action closeEvent)
    {
        if (!windowsEventer[windowName].Contains(closeEvent))
        {
            windowsEventer[windowName].Add(closeEvent);
        }
    }

    public void UnsubscrideOnWindowClose(WindowName windowName, Action closeEvent)
    {
        if (windowsEventer[windowName].Contains(closeEvent))
        {
            windowsEventer[windowName].Remove(closeEvent);
        }
    }

    protected void Awake()
    {
        runtime = this;

        var names = (WindowName[])Enum.GetValues(typeof(WindowName));
        windowsEventer = new Dictionary<WindowName, List<Action>>(names.Length);
        foreach (var name in names)
        {
            windowsEventer[name] = new List<Action>();
        }
    }

    private void OnLevelChanged()
    {
        StartCoroutine(ShowLevelMap());
    }

    private IEnumerator ShowLevelMap()
    {
        yield return new WaitForSeconds(0.2f);
        if (CurrentWindow == null && !VideoMaker.IsRecording)
        {
            ShowWindow(WindowName.LevelMapPanel);
        }
    }

    protected void OnEnable()
    {
        Singleton<ExperienceManager>.Instance.EventLevelChanged += OnLevelChanged;

        // Handles a level change that happened before this object was enabled.
        if (Singleton<ExperienceManager>.Instance.LevelChangedFlag)
        {
            OnLevelChanged();
        }
    }


    protected void OnDisable()
    {
        Singleton<ExperienceManager>.Instance.EventLevelChanged -= OnLevelChanged;
    }

    protected void OnDestroy()
    {
        runtime = null;
        windowsEventer.Clear();
    }

    private void WindowClosed(WindowBehavior window)
    {
        window.OnWindowClosed -= WindowClosed;
        // Callbacks run before CurrentWindow is cleared, so they still see the closing window
        // there.
        SendOnWindowCloseEvent(window.WindowName);
        Destroy(window.gameObject);
        CurrentWindow = null;

        if (isNeedOpenNext)
        {
            CurrentWindow = null;
            ShowWindow(nextWindow);
            isNeedOpenNext = false;
        }

        // Releases loaded assets that are no longer referenced, after every close.
        Resources.UnloadUnusedAssets();
    }

    private void SendOnWindowCloseEvent(WindowName windowName)
    {
        foreach (var closeEvent in windowsEventer[windowName])
        {
            closeEvent.SafeInvoke();
        }
        windowsEventer[windowName].Clear();
    }
}
