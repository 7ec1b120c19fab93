/*
 * Offers a rewarded ad that restores the animal's sleep. Without internet it shows a message
 * instead. A finished ad adds 0.25 to sleep happiness and idles the animal once sleep reaches 1,
 * while a failed ad just closes the window. While enabled, the window closes itself when a
 * behaviour ends and the animal is awake.
 */
using WelmeTix;

public class SleepAdsRestore : WindowBehavior
{
    public void WatchVideo()
    {
        if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
        {
            // Empty serves as the message board's callback and does nothing.
            SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.InternetNotReachable, Empty);
            return;
        }

        UnityAdsController.ShowRewardedAd(WatchVideoFinished, WatchVideoFailed);
    }

    private void Empty()
    {

    }

    private void WatchVideoFailed()
    {
        HideWindow();
    }
    

    private void WatchVideoFinished()
    {
        Profile.Instance.AnimalInfoSettings.IsSleepRestoreAdsUsed = true;
        float _happinessSleep = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);
        // Adds a quarter to the current value, so 0.8 is passed as 1.05. CheckSleepValue then sees
        // at least 1 and switches the animal to Idle.
        MainManager.Instance.AnimalInfo.ChangeHappiness(HappinessType.Sleep, _happinessSleep + 0.25f);
        CheckSleepValue();
        HideWindow();
    }

    private void CheckSleepValue()
    {
        if (MainManager.Instance == null || MainManager.Instance.AnimalInfo == null)
        {
            return;
        }
        float _happinessSleep = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);
        if (_happinessSleep >= 1)
        {
            MainManager.Instance.AnimalManager.ForceStartPlayerBehaviour(AnimalBehaviourType.Idle);
        }
    }

    public void Close()
    {
        HideWindow();
    }

    public void OnStartShowItems()
    {
    }

    /// <summary>
    /// Subscribes only if the player animal exists when the window is enabled. OnDisable removes
    /// the handler.
    /// </summary>
    protected override void OnEnable()
    {
        if (MainManager.Instance != null && MainManager.Instance.PlayerAnimal != null)
        {
            MainManager.Instance.PlayerAnimal.EventBehaviourEnded += EndBehavior;
        }
    }

    /// <summary>
    /// Any ended behaviour triggers the check, and the window closes once the animal is no longer
    /// sleeping.
    /// </summary>
    private void EndBehavior(AnimalBehaviourType obj)
    {
        if (!MainManager.Instance.AnimalInfo.IsSleep())
        {
            HideWindow();
        }
    }

    private void OnDisable()
    {
        if (MainManager.Instance != null && MainManager.Instance.PlayerAnimal != null)
        {
            MainManager.Instance.PlayerAnimal.EventBehaviourEnded -= EndBehavior;
        }
    }
}
