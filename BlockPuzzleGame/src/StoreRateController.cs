/*
 * Counts how often the player animal finishes certain behaviours and asks the player to rate the
 * app in the store. Init subscribes to the animal manager's behaviour-ended event and DeInit
 * removes that subscription. Each finished give-paw, somersault or camera-lick behaviour
 * decrements its own profile counter. When a counter reaches zero the rate message is shown and
 * that counter is refilled from balance data. Nothing is counted while a video is recording or
 * once the player has chosen to rate.
 */
using WelmeTix;
using UnityEngine;

public class StoreRateController
{
    private static string StoreUrl
    {
        get
        {
            return "market://details?id=com.ixnetix.tmg";
        }
    }

    public static void OpenStore()
    {
        Application.OpenURL(StoreUrl);
    }

    public void Init()
    {
        SingletonManual<MainManager>.Instance.AnimalManager.EventPlayerBehaviourEnded += OnBehaviourEnded;
    }

    public void DeInit()
    {
        SingletonManual<MainManager>.Instance.AnimalManager.EventPlayerBehaviourEnded -= OnBehaviourEnded;
    }

    private void OnBehaviourEnded(AnimalBehaviourType behType)
    {
        if (VideoMaker.IsRecording)
        {
            return;
        }

        // Cleared only by OnRateButtonPressed, so choosing to rate stops all later prompts and
        // counting.
        if (!SingletonManual<Profile>.Instance.TutorialSettings.IsNeedShowStoreRateMessage)
        {
            return;
        }

        switch (behType)
        {
            case AnimalBehaviourType.GivePaw:
                {
                    // E.g. with the counter at 1, this end drops it to 0, shows the message and
                    // refills it to StoreRateGivePawTries; a counter already at or below zero also
                    // triggers.
                    SingletonManual<Profile>.Instance.TutorialSettings.GivePawRateTriesCount -= 1;
                    if (SingletonManual<Profile>.Instance.TutorialSettings.GivePawRateTriesCount <= 0)
                    {
                        ShowMessage();

                        SingletonManual<Profile>.Instance.TutorialSettings.GivePawRateTriesCount = BalanceManager.Instance.StoreRateGivePawTries;
                    }
                    break;
                }
            case AnimalBehaviourType.Somersault:
                {
                    SingletonManual<Profile>.Instance.TutorialSettings.SomersaultRateTriesCount -= 1;
                    if (SingletonManual<Profile>.Instance.TutorialSettings.SomersaultRateTriesCount <= 0)
                    {
                        ShowMessage();

                        SingletonManual<Profile>.Instance.TutorialSettings.SomersaultRateTriesCount = BalanceManager.Instance.StoreRateSomersoultTries;
                    }
                    break;
                }
            case AnimalBehaviourType.CameraLick:
                {
                    SingletonManual<Profile>.Instance.TutorialSettings.LickRateTriesCount -= 1;
                    if (SingletonManual<Profile>.Instance.TutorialSettings.LickRateTriesCount <= 0)
                    {
                        ShowMessage();

                        SingletonManual<Profile>.Instance.TutorialSettings.LickRateTriesCount = BalanceManager.Instance.StoreRateLickTries;
                    }
                    break;
                }
        }
    }

    private void ShowMessage()
    {
        SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.RateOnStore, OnRateButtonPressed, OnLaterButtonPressed);
    }

    /// <summary>
    /// Keeps prompts enabled and refills the somersault and lick counters; the give-paw counter is
    /// left as it is.
    /// </summary>
    private void OnLaterButtonPressed()
    {
        SingletonManual<Profile>.Instance.TutorialSettings.IsNeedShowStoreRateMessage = true;
        SingletonManual<Profile>.Instance.TutorialSettings.SomersaultRateTriesCount = BalanceManager.Instance.StoreRateSomersoultTries;
        SingletonManual<Profile>.Instance.TutorialSettings.LickRateTriesCount = BalanceManager.Instance.StoreRateLickTries;
    }

    /// <summary>
    /// Opens the store page and turns off further prompts; the counters are left unchanged.
    /// </summary>
    private void OnRateButtonPressed()
    {
        OpenStore();

        SingletonManual<Profile>.Instance.TutorialSettings.IsNeedShowStoreRateMessage = false;
    }
}
