/*
 * Forwards game analytics calls to the Facebook SDK's app-event logging. The CustomEvent and
 * Transaction calls return without logging until FB.IsInitialized is true, so events raised before
 * then are dropped. LogScreen, LogException, LogTiming and SendPurchase all route through
 * CustomEvent and inherit that check. Initialize and EndSession do nothing.
 */
using WelmeTix;
using UnityEngine;

using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.Purchasing;

public class FacebookAnalyticsService : IAnalyticsService
{
    public FacebookAnalyticsService()
    {
       
    }

    public void Initialize()
    {
    }

    public AnalyticsType GetAnalyticsType()
    {
        return AnalyticsType.Facebook;
    }

    public void LogScreen(string title)
    {
        CustomEvent("log_scene", new Dictionary<string, object>
        {{ "name", title}});
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
        CustomEvent("log_exception", new Dictionary<string, object>
            {
                { "description", exceptionDescription },
                { "is_fatal", isFatal},
                { "Model: ", SystemInfo.deviceModel},
                { "OS: ", SystemInfo.operatingSystem}
            });
    }

    public void EndSession()
    {
    }

    public void CustomEvent(string customEventName)
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        // No value to sum and no parameters are passed, so only the event name is logged.
        FB.LogAppEvent(customEventName, null, null);
    }

    public void CustomEvent(string customEventName, Dictionary<string, object> eventData)
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        FB.LogAppEvent(customEventName, null, eventData);
    }

    public void Transaction(string transactionId, string productId, float price, string currency, string receipt, string signature)
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        var purchaseParams = new Dictionary<string, object>();
        // The level is passed as its raw value, not as a string. FB.LogPurchase receives the price
        // as the amount and the currency as given.
        purchaseParams["packagename"] = productId;
        purchaseParams["level"] = Singleton<ExperienceManager>.Instance.AnimalLevel;
        FB.LogPurchase(price, currency, purchaseParams);
    }

    public void LogTiming(string timingCategory, double timingInterval, string timingName, string timingLabel)
    {
        // The interval becomes a two-decimal string, so 0.5 becomes "0.50". It is sent under
        // timingName, with timingCategory as the event name.
        CustomEvent(timingCategory, timingName, timingInterval.ToString("N2"));
    }

    public void CustomEvent(string customEventName, string paramName, object paramValue)
    {
        // Adds the current level and payer status to the caller's single parameter. A paramName of
        // "level" or "is_buyer" throws ArgumentException from the duplicate key.
        CustomEvent(customEventName, new Dictionary<string, object>
                    {{paramName,paramValue},
                    {"level", Singleton<ExperienceManager>.Instance.AnimalLevel},
                    {"is_buyer", Profile.Instance.AnalyticsSettings.GetPayerStatus.ToString()}
        });
    }

    public void SendPurchase(PurchaseEventArgs purchase)
    {
        CustomEvent("purchase", new Dictionary<string, object>
            {
                { "purchase",  purchase.purchasedProduct.definition.id },
                { "receipt", purchase.purchasedProduct.receipt},
                {"transactionID", purchase.purchasedProduct.transactionID},
                {"level", Singleton<ExperienceManager>.Instance.AnimalLevel}}
        );
    }

}
