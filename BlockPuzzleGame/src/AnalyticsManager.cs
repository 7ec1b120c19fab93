using System;
using System.Collections.Generic;
using WelmeTix;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
    /// <summary>
    /// Every broadcast goes through this set. AppFlyer is kept apart and gets only transactions,
    /// level milestones and purchase counts.
    /// </summary>
    IAnalyticsService[] Services;
    //AppFlyer module
    private AppFlyerAnalyticsService appFlyer;

    public AnalyticsManager()
    {

    }

    public void StartSystem()
    {

    }

    public static void InitInstance()
    {
        // StartSystem is empty; this call does nothing beyond reading Instance.
        Instance.StartSystem();
    }

    protected override void Init()
    {
        base.Init();
        Services = new IAnalyticsService[] { new UnityAnalyticsService(), new GoogleAnalyticsService(), new FacebookAnalyticsService() };
        //AppFlyer init                   
        appFlyer = new AppFlyerAnalyticsService();
        appFlyer.Initialize();
        foreach (IAnalyticsService service in Services)
        {
            service.Initialize();
        }
    }

    public void EndSession()
    {
        foreach (IAnalyticsService service in Services)
        {
            service.EndSession();
        }
    }

    public void CustomEvent(string customEventName, Dictionary<string, object> eventData, AnalyticsType blockType = AnalyticsType.None)
    {
        foreach (IAnalyticsService service in Services)
        {
            // Services whose type equals blockType are skipped. With the default None, any service
            // that reports None is skipped too.
            if (service.GetAnalyticsType() == blockType) continue;
            service.CustomEvent(customEventName, eventData);
        }
    }

    public void CustomEvent(string customEventName, string paramName, object paramValue = null, AnalyticsType blockType = AnalyticsType.None)
    { 
        // With an empty parameter name, paramValue is dropped and a plain event is sent.
        if (string.IsNullOrEmpty(paramName))
        { 
            CustomEvent(customEventName, blockType);
            return;
        }

        foreach (IAnalyticsService service in Services)
        {
            if (service.GetAnalyticsType() == blockType) continue;
            service.CustomEvent(customEventName, paramName, paramValue);
        }
    }

    public void CustomEvent(string customEventName, AnalyticsType blockType = AnalyticsType.None)
    {
        foreach (IAnalyticsService service in Services)
        {
            if (service.GetAnalyticsType() == blockType) continue;
            service.CustomEvent(customEventName);
        }
    }

    public void Transaction(string transactionId, string productId, float price, string currency, string receipt, string signature)
    {
        // The total must grow before CheckSpendMoney, which compares old and new totals.
        Profile.Instance.AnalyticsSettings.SpendMoney += (float)price;
        foreach (IAnalyticsService service in Services)
        {
            service.Transaction(transactionId, productId, price, currency, receipt, signature);
        }
        //AppFlyer 
        appFlyer.Transaction(transactionId, productId, price, currency, receipt, signature);
        CheckSpendMoney((float)price);
    }

    private void CheckSpendMoney(float addMoney)
    {
        int targetRange = 0;
        if (Profile.Instance.AnalyticsSettings.SpendMoney >= 200)
            targetRange = 200;
        else if (Profile.Instance.AnalyticsSettings.SpendMoney >= 100)
            targetRange = 100;
        else if (Profile.Instance.AnalyticsSettings.SpendMoney >= 50)
            targetRange = 50;
        else if (Profile.Instance.AnalyticsSettings.SpendMoney >= 20)
            targetRange = 20;
        else if (Profile.Instance.AnalyticsSettings.SpendMoney >= 5)
            targetRange = 5;
        else if (Profile.Instance.AnalyticsSettings.SpendMoney >= 1)
            targetRange = 1;

        // Fires only when this purchase crosses the highest threshold reached. For example, 18 + 7
        // = 25 gives range 20, and 18 < 20, so total_sum_more20usd is sent. Going from 0 to 60
        // sends only the 50 event.
        if (targetRange > 0 && Profile.Instance.AnalyticsSettings.SpendMoney - addMoney < targetRange)
        {
            CustomEvent(string.Format("total_sum_more{0}usd", targetRange));
        }
    }

    public void SendShareActivate(bool isShare, ShareTarget target)
    {
        if (!isShare)
            return;

        string eventName = "make_sharing";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("media_type", target);
        eventData.Add("level", Singleton<ExperienceManager>.Instance.AnimalLevel);
        eventData.Add("is_buyer", Profile.Instance.AnalyticsSettings.GetPayerStatus.ToString());

        // Sharing events are not sent to Localytics.
        CustomEvent(eventName, eventData, AnalyticsType.Localytics);
    }

    public void SendLevelUp(int level)
    {
        DateTime lastLevelUpTime = Profile.Instance.AnalyticsSettings.LastLevelUpTime;
        // The timestamp is taken before sending, so game_time is the minutes since the previous
        // level-up. N2 formatting follows the current culture.
        Profile.Instance.AnalyticsSettings.LastLevelUpTime = DateTime.Now;

        string eventName = "level_progress";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("level_num", level);
        eventData.Add("game_time", (DateTime.Now - lastLevelUpTime).TotalMinutes.ToString("N2"));

        CustomEvent(eventName, eventData);

        #region AppFlyer
        // AppFlyer hears only these milestone levels. Level 1 also sends main_tutorial.
        switch (level)
        {
            case 1:
            case 10:
            case 11:
            case 20:
            case 21:
                appFlyer.CustomEvent("level_" + level);
                break;
        }
        if (level == 1)
            appFlyer.CustomEvent("main_tutorial");
        #endregion
    }

    public void SendPurchase(PurchaseEventArgs purchase)
    {
        foreach (var service in Services)
        {
            // The event name includes PurchaseNum, which is not incremented here. No blockType
            // applies, so every service receives it.
            service.CustomEvent("purchase_" + Profile.Instance.AnalyticsSettings.PurchaseNum, new Dictionary<string, object>()
            {           
                {"level_num", Singleton<ExperienceManager>.Instance.AnimalLevel.ToString()},
                {"product_id",purchase.purchasedProduct.definition.id }
                 
            });
        }
        //AppFlyer
        appFlyer.CustomEvent("purchase_" + Profile.Instance.AnalyticsSettings.PurchaseNum);
    }

    public void LogScreen(SceneNames scene)
    {
        if (scene == SceneNames.Unknown)
            return;

        // Mini-game visits are sent on every visit, before the once-only screen check below.
        if (IsMiniGame(scene))
        {
            CustomEvent("log_minigame", new Dictionary<string, object>()
            {
                {"name",scene},
            }, AnalyticsType.Localytics);
        }

        // Each scene is logged once per profile. With no services the flag is never set.
        if (Profile.Instance.AnalyticsSettings[scene])
            return;

        foreach (var service in Services)
        {
            service.LogScreen(scene.ToString());
            Profile.Instance.AnalyticsSettings[scene] = true;
        }
    }

    public void AddCoins(int count, CoinSourceType source)
    {
        foreach (var service in Services)
        {
            service.CustomEvent("add_coins", new Dictionary<string, object>()
            {
                {"source",source.ToString() },
                {"count",count },
                { "level",Singleton<ExperienceManager>.Instance.AnimalLevel},
                { "is_buyer",Profile.Instance.AnalyticsSettings.GetPayerStatus.ToString()}
            });
        }
    }

    public void SpendCoins(int count, CoinSpendType target, string targetType, bool isRealCoins)
    {
        foreach (var service in Services)
        {
            service.CustomEvent("spend_coins", new Dictionary<string, object>()
            {
                {"target",target.ToString() },
                {"target_type",targetType },
                {"count",count },
                {"is_real",isRealCoins},
                { "level",Singleton<ExperienceManager>.Instance.AnimalLevel},
                { "is_buyer",Profile.Instance.AnalyticsSettings.GetPayerStatus.ToString()}
            });
        }
    }

    private bool IsMiniGame(SceneNames scene)
    {
        return scene == SceneNames.BonusAttack ||
               scene == SceneNames.BurgerCannon ||
               scene == SceneNames.CosmoDog ||
               scene == SceneNames.DishDefense ||
               scene == SceneNames.TheRings ||
               scene == SceneNames.BlockPuzzle ||
               scene == SceneNames.HexPuzzle;
    }

    public void FirstLaunch()
    {
        // FirstLaunch is cleared only after the event has gone to all services.
        CustomEvent("first_launch", new Dictionary<string, object>(), AnalyticsType.None);
        Profile.Instance.AnalyticsSettings.FirstLaunch = false;
    }

    public void AdsShowed(ShowResult result)
    {
        string eventName = "ads_showed";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("scenename", LoadManager.CurrentScene);
        eventData.Add("result", result.ToString());
        eventData.Add("level", Singleton<ExperienceManager>.Instance.AnimalLevel);
        eventData.Add("is_buyer", Profile.Instance.AnalyticsSettings.GetPayerStatus.ToString());
        // Ad results are not sent to Localytics.
        CustomEvent(eventName, eventData, AnalyticsType.Localytics);
    }
}
