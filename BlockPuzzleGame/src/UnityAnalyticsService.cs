/*
 * Forwards game analytics calls to Unity Analytics. Each logged event goes through the
 * two-argument CustomEvent, which hands the name and object-valued parameters to
 * Analytics.CustomEvent. The parameterless and single-parameter overloads add the current animal
 * level and payer status, read at call time. Initialize and EndSession do nothing.
 */
using WelmeTix;
using UnityEngine;

using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

public class UnityAnalyticsService : IAnalyticsService
{
    public UnityAnalyticsService()
    {
       
    }

    public void Initialize()
    {

    }

    public AnalyticsType GetAnalyticsType()
    {
        return AnalyticsType.Unity;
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
        }
        );
    }

    public void EndSession()
    {
    }

    public void CustomEvent(string customEventName)
    {
       
        // The level is sent as its raw value rather than a string, while the payer status is sent
        // as its enum name.
        CustomEvent(customEventName, new Dictionary<string, object>
                        {{"level", Singleton<ExperienceManager>.Instance.AnimalLevel},
                            {"is_buyer", Profile.Instance.AnalyticsSettings.GetPayerStatus.ToString()}
        });
    }

    public void CustomEvent(string customEventName, Dictionary<string, object> eventData)
    {
        Analytics.CustomEvent(customEventName, eventData);
    }

    public void Transaction(string transactionId, string productId, float price, string currency, string receipt, string signature)
    {
        
    }

    public void LogTiming(string timingCategory, double timingInterval, string timingName, string timingLabel)
    {
        // The interval goes as a two-decimal string, so 1.5 becomes "1.50". It is sent under
        // timingName, with timingCategory as the event name.
        CustomEvent(timingCategory, timingName, timingInterval.ToString("N2"));
    }

    public void CustomEvent(string customEventName, string paramName, object paramValue)
    {
        
        // A paramName of "level" or "is_buyer" throws ArgumentException from the duplicate key in
        // the initializer.
        CustomEvent(customEventName, new Dictionary<string, object>
        {{paramName,paramValue},
            {"level", Singleton<ExperienceManager>.Instance.AnimalLevel},
            {"is_buyer", Profile.Instance.AnalyticsSettings.GetPayerStatus.ToString()}
        });
    }

    public void SendPurchase(PurchaseEventArgs purchase)
    {
        // Sent straight to the two-argument overload, so the event carries the level but not the
        // is_buyer field.
        CustomEvent("purchase", new Dictionary<string, object>
            {
                { "purchase",  purchase.purchasedProduct.definition.id },
                { "receipt", purchase.purchasedProduct.receipt},
                {"transactionID", purchase.purchasedProduct.transactionID},
                {"level", Singleton<ExperienceManager>.Instance.AnimalLevel}}
        );
    }
}
