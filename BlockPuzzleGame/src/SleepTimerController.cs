/*
 * Counts down the time until the pet's sleep is fully restored. OnTimerShow reports when the
 * countdown starts or stops, and OnTimerChanged receives the remaining time as HH:MM:SS text every
 * frame. It waits for the main manager and player animal to exist, then starts or stops the
 * countdown from the sleep state. Happiness and behaviour events keep it current after that. While
 * the countdown runs for a player who chose the dog, it may open a window offering an ad that
 * restores sleep.
 */
using System;
using System.Collections;
using WelmeTix;
using UnityEngine;

public class SleepTimerController : MonoBehaviour
{
    /// <summary>
    /// Raised with true when the countdown starts or is recalculated, and with false when it stops.
    /// </summary>
    public Action<bool> OnTimerShow;
    public Action<string> OnTimerChanged;

    public bool isShowTimer { get; private set; }

    /// <summary>
    /// Absolute end time of the countdown, from which Update derives the displayed text each frame.
    /// </summary>
    DateTime fireTime;

    private void OnEnable()
    {
        StartCoroutine(Initialize());
    }

    private void CheckSleep()
    {
        if (SingletonManual<MainManager>.Instance.AnimalInfo.IsSleep())
        {
            ShowTimer();
        }
        else
        {
            StopTimer();
        }
    }

    IEnumerator Initialize()
    {
        // Polls once per frame until both the manager and the player animal exist, because the
        // subscriptions below need them.
        while (SingletonManual<MainManager>.Instance == null ||
               SingletonManual<MainManager>.Instance.PlayerAnimal == null)
        {
            yield return new WaitForEndOfFrame();
        }
        CheckSleep();

        SingletonManual<MainManager>.Instance.AnimalInfo.EventHappinessLevelChanged += OnHappinesLevelChanged;

        SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourStarted += StartBehavior;
        SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded += EndBehavior;
        ShowAbsVideo();
    }

    void ShowAbsVideo()
    {
        if (isShowTimer && Profile.Instance.AnimalInfoSettings.IsPlayerChooseDog &&
        WindowController.runtime != null && WindowController.runtime.CurrentWindow == null)
        {
            // The ad window is offered only if the sleep-restore ad has not been used yet, or once
            // sleep is at least 0.75.
            if ((!Profile.Instance.AnimalInfoSettings.IsSleepRestoreAdsUsed ||
                 SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep) >= 0.75f))
            {
                // The window opens after a one-second delay. ShowAbsPanel repeats every check
                // because the timer, the open window or the sleep value can change in the
                // meantime.
                Invoke("ShowAbsPanel", 1.0f);
            }
        }
    }

    void ShowAbsPanel()
    {
        if (isShowTimer && Profile.Instance.AnimalInfoSettings.IsPlayerChooseDog &&
        WindowController.runtime != null && WindowController.runtime.CurrentWindow == null)
        {
            if ((!Profile.Instance.AnimalInfoSettings.IsSleepRestoreAdsUsed ||
                 SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep) >= 0.75f))
            {
                WindowController.runtime.ShowWindow(WindowName.SleepRestoreAds);
            }
        }
    }

    private void OnHappinesLevelChanged(HappinessType arg1, float arg2)
    {
        // A sleep change during the countdown recomputes the end time from the new value. Changes
        // to other happiness types are ignored.
        if (arg1 == HappinessType.Sleep && isShowTimer)
            ShowTimer();
    }

    private void EndBehavior(AnimalBehaviourType behType)
    {
        if (!SingletonManual<MainManager>.Instance.AnimalInfo.IsSleep())
            StopTimer();
    }

    private void StartBehavior(AnimalBehaviourType behType)
    {
        if (behType == AnimalBehaviourType.HappinesSleep)
        {
            ShowTimer();
        }
    }

    private void OnDisable()
    {
        // The countdown stops before unsubscribing. The unsubscribe step is skipped if the manager
        // or player animal is already gone.
        StopTimer();
        if (SingletonManual<MainManager>.Instance == null ||
            SingletonManual<MainManager>.Instance.PlayerAnimal == null) return;
        SingletonManual<MainManager>.Instance.AnimalInfo.EventHappinessLevelChanged -= OnHappinesLevelChanged;
        SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourStarted -= StartBehavior;
        SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded -= EndBehavior;
    }

    private void ShowTimer()
    {
        isShowTimer = true;
        OnTimerShow.SafeInvoke(true);

        // Four hours of real time correspond to going from empty to full sleep.
        const float fullSleepTimeInMin = 4 * 60.0f;
        float timeInMin = 1.0f - SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);

        if (timeInMin <= 0)
        {
            OnTimerChanged.SafeInvoke("00:00:00");
            StopTimer();
            return;
        }

        // Remaining minutes are the missing fraction times 240. For example, sleep at 0.25 leaves
        // 0.75 × 240 = 180 minutes, so the end time is three hours from now.
        timeInMin *= fullSleepTimeInMin;

        fireTime = DateTime.Now.AddMinutes(timeInMin);
        ShowAbsVideo();
    }

    void Update()
    {
        if (!isShowTimer)
            return;
        if (fireTime < DateTime.Now)
        {
            OnTimerChanged.SafeInvoke("00:00:00");
            StopTimer();
            return;
        }

        TimeSpan span = fireTime - DateTime.Now;
        // Only hours, minutes and seconds are shown; for sleep values between 0 and 1 the span
        // stays within four hours.
        OnTimerChanged.SafeInvoke(String.Format("{0:D2}:{1:D2}:{2:D2}",
          span.Hours, span.Minutes, span.Seconds));
    }

    void StopTimer()
    {
        // When the countdown stops, the sleep-restore ad window is closed, but only if it is the
        // current window.
        if (WindowController.runtime != null && WindowController.runtime.CurrentWindow != null && WindowController.runtime.CurrentWindow.WindowName == WindowName.SleepRestoreAds)
        {
            WindowController.runtime.CloseCurrentWindow();
        }

        isShowTimer = false;
        OnTimerShow.SafeInvoke(false);
    }
}
