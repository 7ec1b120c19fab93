/*
 * Forwards game analytics calls to the Localytics SDK and calls Upload after most tags so queued
 * data is pushed. Initialize registers for analytics, messaging and location events, opens a
 * session and sets two custom dimensions from the player's payer status and spend. EndSession
 * unregisters those events and closes the session. The dimensions are set again after each
 * Transaction, so the payer tier follows the stored spend at that moment. Level and payer status
 * are read from ExperienceManager and Profile at call time.
 */
using UnityEngine;

using System.Collections.Generic;
using LocalyticsUnity;
using WelmeTix;

public class LocalyticsAnalyticsService : IAnalyticsService
{
    public LocalyticsAnalyticsService()
    {
       
    }

    public void Initialize()
    {
        Localytics.LoggingEnabled = true;
        Localytics.RegisterForAnalyticsEvents();
        Localytics.RegisterForMessagingEvents();
        Localytics.RegisterForLocationEvents();
        Localytics.OpenSession();
        Localytics.Upload();
        CheckCustomDimension();
    }
    public AnalyticsType GetAnalyticsType()
    {
        return AnalyticsType.Localytics;
    }

    void CheckCustomDimension()
    {
        // Dimension 0 holds the payer status name and dimension 1 a spend tier. Non-payers get
        // "non payer" in place of a tier.
        if (Profile.Instance.AnalyticsSettings.GetPayerStatus == PlayerStatus.non_payer)
        {
            Localytics.SetCustomDimension(0, PlayerStatus.non_payer.ToString());
            Localytics.SetCustomDimension(1, "non payer");
        }
        else
        {
            Localytics.SetCustomDimension(0, Profile.Instance.AnalyticsSettings.GetPayerStatus.ToString());
            Localytics.SetCustomDimension(1, GetPayerType());
        }
    }

    string GetPayerType()
    {
        // Tiers by total spend: 50 or more is "whale", 20 up to 50 is "dolphin", and anything
        // lower is "minnow". A spend of 35 gives "dolphin".
        if (Profile.Instance.AnalyticsSettings.SpendMoney >= 50)
        {
            return "whale";
        }

        if (Profile.Instance.AnalyticsSettings.SpendMoney >= 20)
        {
            return "dolphin";
        }

        return "minnow";
    }

    public void CustomEvent(string customEventName)
    {
        
        Debug.Log("Localytics Log " + customEventName);
        // Even with no parameters, the event carries the current level and payer status. The
        // trailing 0 is the customer value increase.
        Localytics.TagEvent(customEventName, new Dictionary<string, string>
                        {
                            {"level", Singleton<ExperienceManager>.Instance.AnimalLevel.ToString()},
                            {"is_buyer", Profile.Instance.AnalyticsSettings.GetPayerStatus.ToString()}
        }, 0);
        Localytics.Upload();
    }

    public void CustomEvent(string customEventName, Dictionary<string, object> eventData)
    {
        var dict = new Dictionary<string, string>();
        foreach (var param in eventData)
        {
            // ToString on a null value throws NullReferenceException.
            dict.Add(param.Key, param.Value.ToString());
        }
        Localytics.TagEvent(customEventName, dict, 0);
        Localytics.Upload();
    }

    void CustomEvent(string customEventName, Dictionary<string, string> eventData)
    {
        Localytics.TagEvent(customEventName, eventData, 0);
        Localytics.Upload();
    }

    public void CustomEvent(string customEventName, string paramName, object paramValue)
    {
        // Resolves to the private string-dictionary overload. A paramName of "level" or "is_buyer"
        // throws ArgumentException from the duplicate key.
        CustomEvent(customEventName, new Dictionary<string, string>
        {{paramName, paramValue.ToString()},
            {"level", Singleton<ExperienceManager>.Instance.AnimalLevel.ToString()},
            {"is_buyer", Profile.Instance.AnalyticsSettings.GetPayerStatus.ToString()}
        });
    }

    public void Transaction(string transactionId, string productId, float price, string currency, string receipt, string signature)
    {
        var attrs = new Dictionary<string, string>{
            {"productId",  productId },
            {"transactionId",  transactionId },
            { "receipt: ", receipt},
            { "signature", signature},
        };
        // The price is sent as the customer value increase in hundredths, and the cast truncates
        // any fraction, so 2.5 becomes 250.
        Localytics.TagEvent("Transaction", attrs, (long)(price * 100));
        // Recomputes both custom dimensions from the payer status and spend stored in Profile at
        // this moment.
        CheckCustomDimension();
    }

    public void LogTiming(string timingCategory, double timingInterval, string timingName, string timingLabel)
    {
        CustomEvent(timingCategory, timingName, timingInterval.ToString("N2"));
    }

    public void SendPurchase(UnityEngine.Purchasing.PurchaseEventArgs purchase)
    {
        // The initializer is typed Dictionary<string, string>, so this calls the private overload,
        // which uploads right after tagging.
        CustomEvent("purchase", new Dictionary<string, string>{
                { "purchase",  purchase.purchasedProduct.definition.id },
                { "receipt", purchase.purchasedProduct.receipt},
                {"transactionID", purchase.purchasedProduct.transactionID},
                {"level", Singleton<ExperienceManager>.Instance.AnimalLevel.ToString()}}
        );
    }

    public void LogScreen(string title)
    {
        Localytics.TagScreen(title);
        Localytics.Upload();
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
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
        Localytics.UnregisterForAnalyticsEvents();
        Localytics.UnregisterForMessagingEvents();
        Localytics.UnregisterForLocationEvents();
        Localytics.CloseSession();
        Localytics.Upload();
    }
}
