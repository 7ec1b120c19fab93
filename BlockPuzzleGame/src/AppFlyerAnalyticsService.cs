/*
 * Forwards game analytics calls to the AppsFlyer SDK as rich events. Their parameters must be
 * strings, so object values are converted with ToString before sending. Several calls also attach
 * the current animal level and payer status, read from ExperienceManager and Profile at the moment
 * of the call. Initialize sets the SDK's debug flag, key and app id, and EndSession does nothing.
 */
using WelmeTix;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class AppFlyerAnalyticsService : IAnalyticsService
{
    private bool isConnect = false;

    public AppFlyerAnalyticsService()
    {
       
    }

    public void Initialize()
    {
        AppsFlyer.setIsDebug(true);
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
    }
    
    public AnalyticsType GetAnalyticsType()
    {
        return AnalyticsType.AppFlyer;
    }

    public void CustomEvent(string customEventName)
    {
        AppsFlyer.trackRichEvent(customEventName,
                new Dictionary<string, string>());
    }

    public void CustomEvent(string customEventName, Dictionary<string, object> eventData)
    {
        // A null value in eventData throws NullReferenceException at ToString.
        var dict = new Dictionary<string, string>();
        foreach (var param in eventData)
        {
            dict.Add(param.Key, param.Value.ToString());
        }
        // Because dict is typed Dictionary<string, string>, this resolves to the private overload
        // below, not back to this method.
        CustomEvent(customEventName, dict);
    }

    void CustomEvent(string customEventName, Dictionary<string, string> eventData)
    {
        AppsFlyer.trackRichEvent (customEventName,
            eventData);
    }

    public void CustomEvent(string customEventName, string paramName, object paramValue)
    {
        // If paramName is "level" or "is_buyer", the initializer adds that key twice and throws
        // ArgumentException.
        AppsFlyer.trackRichEvent (customEventName,
        new Dictionary<string, string>
        {
            {paramName, paramValue.ToString()},
            {"level", Singleton<ExperienceManager>.Instance.AnimalLevel.ToString()},
            {"is_buyer", Profile.Instance.AnalyticsSettings.GetPayerStatus.ToString()}
        });
    }

    /// <summary>
    /// The currency is sent as passed in and the quantity as 1.
    /// </summary>
    public void Transaction(string transactionId, string productId, float price, string currency, string receipt, string signature)
    {
        // price.ToString uses the current culture, so 1.5 is sent as "1,5" where the decimal
        // separator is a comma.
        AppsFlyer.trackRichEvent("af_purchase", new Dictionary<string, string>
        {
            {"af_revenue", price.ToString()},
            {"af_currency", currency},
            {"af_quantity", "1"}
        });
        AppsFlyer.getConversionData();
    }

    public void LogTiming(string timingCategory, double timingInterval, string timingName, string timingLabel)
    {
        // The interval is sent as a two-decimal string, so 3.14159 becomes "3.14". It goes through
        // the three-argument overload, which also attaches the level and payer status.
        CustomEvent(timingCategory, timingName, timingInterval.ToString("N2"));
    }

    public void SendPurchase(PurchaseEventArgs purchase)
    {
        AppsFlyer.trackRichEvent("purchase",
            new Dictionary<string, string>{
                { "purchase",  purchase.purchasedProduct.definition.id },
                { "receipt", purchase.purchasedProduct.receipt},
                {"transactionID", purchase.purchasedProduct.transactionID},
                {"level", Singleton<ExperienceManager>.Instance.AnimalLevel.ToString()}}
        );
    }
    public void LogScreen(string title)
    {
        CustomEvent("LogScreen", "scene",title);
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
        // The initializer is typed Dictionary<string, string>, so this calls the private overload
        // directly, and isFatal is sent as "True" or "False".
        CustomEvent("log_exception", new Dictionary<string, string>
        {
                { "description", exceptionDescription },
                { "is_fatal", isFatal.ToString()},
                { "Model: ", SystemInfo.deviceModel},
                { "OS: ", SystemInfo.operatingSystem}
            });
    }

    public void EndSession()
    {
    }
}
