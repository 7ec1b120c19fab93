using WelmeTix;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsController
{
    private static System.Action onShowResultFinished;
    private static System.Action onShowResultFailed;

    public static bool ShowRewardedAd(System.Action showResultFinished, System.Action showResultFailed)
    {
        // The callbacks are static. Each call replaces the previous pair, even when the method
        // returns false and neither is ever called.
        onShowResultFinished = showResultFinished;
        onShowResultFailed = showResultFailed;
        if (Advertisement.IsReady("rewardedVideo"))
        {
            Debug.Log("Show ADS");
            ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
            return true;
        }
        else
        {
            return false;
        }
    }

    public static bool IsAdsCanWillShow()
    {
        return Advertisement.IsReady("rewardedVideo");
    }

    static void HandleShowResult(ShowResult result)
    {
        Debug.Log("Show Resalt " + result);
        // Only the callback that matches the result is cleared. The other stays until the next
        // call replaces it.
        switch (result)
        {
            case ShowResult.Finished:
                onShowResultFinished.SafeInvoke();
                onShowResultFinished = null;
                break;
            case ShowResult.Skipped:
            case ShowResult.Failed:
                onShowResultFailed.SafeInvoke();
                onShowResultFailed = null;
                break;
        }

        // Every result is reported, and only after the callbacks have run.
        Singleton<AnalyticsManager>.Instance.AdsShowed(result);
    }

    /// <summary>
    /// This overload skips HandleShowResult, so nothing goes to analytics. When no ad is ready it
    /// does nothing.
    /// </summary>
    public static void ShowRewardedAd(System.Action<ShowResult> AdsShowResult)
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            Debug.Log("Show ADS");
            var options = new ShowOptions { resultCallback =  AdsShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }
}
