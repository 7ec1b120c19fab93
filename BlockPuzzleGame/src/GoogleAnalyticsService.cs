/*
 * Forwards game analytics calls to the GoogleAnalyticsV4 singleton, which the service property
 * fetches fresh on every use. Events map onto the category, label and action fields of an
 * EventHitBuilder: the event name becomes the category, a parameter name the label, and its value
 * the action. Initialize starts the session and EndSession stops it.
 */
using WelmeTix;
using UnityEngine;

using System;
using System.Collections.Generic;

public class GoogleAnalyticsService : IAnalyticsService
{
    public GoogleAnalyticsService()
    {

    }
    GoogleAnalyticsV4 service
    {
        get
        {
            return Singleton<GoogleAnalyticsV4>.Instance;   
        }
    }

    public void Initialize()
    {
        service.StartSession();
    }

    public AnalyticsType GetAnalyticsType()
    {
        return AnalyticsType.Google;
    }

    public void CustomEvent(string customEventName)
    {
        // Only the category is set, and the label and action are left empty.
        EventHitBuilder gaEvent = new EventHitBuilder();
        gaEvent.SetEventCategory(customEventName);
        service.LogEvent(gaEvent);
    }

    /// <summary>
    /// Only the first dictionary entry is placed on the builder.
    /// </summary>
    public void CustomEvent(string customEventName, Dictionary<string, object> eventData)
    {
        EventHitBuilder gaEvent = new EventHitBuilder();
        gaEvent.SetEventCategory(customEventName);
        // Which entry counts as first follows the dictionary's enumeration order. An empty
        // dictionary sends only the category.
        foreach (var param in eventData)
        {
            gaEvent.SetEventLabel(param.Key)
                .SetEventAction(param.Value.ToString());
            break;
        }
        service.LogEvent(gaEvent);
    }

    public void CustomEvent(string customEventName, string paramName, object paramValue)
    {
        EventHitBuilder gaEvent = new EventHitBuilder();
        gaEvent.SetEventCategory(customEventName)
            .SetEventLabel(paramName)
            .SetEventAction(paramValue.ToString());
        service.LogEvent(gaEvent);
    }

    public void Transaction(string transactionId, string productId, float price, string currency, string receipt, string signature)
    {
        service.LogTransaction(transactionId, productId, Convert.ToDouble(price), 0, 0, currency);
    }

    public void LogTiming(string timingCategory, double timingInterval, string timingName, string timingLabel)
    {
        service.LogTiming(new TimingHitBuilder()
            .SetTimingCategory(timingCategory)
            .SetTimingInterval(Convert.ToInt64(timingInterval))
            .SetTimingName(timingName)
            .SetTimingLabel(timingLabel)
            );
    }

    public void SendPurchase(UnityEngine.Purchasing.PurchaseEventArgs purchase)
    {
        // The product id becomes the label and the level, prefixed with "l_", becomes the action,
        // so level 7 gives "l_7".
        CustomEvent("purchase", purchase.purchasedProduct.definition.id, "l_" + Singleton<ExperienceManager>.Instance.AnimalLevel);
    }
    public void LogScreen(string title)
    {
        service.LogScreen(title);
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
        service.LogException(exceptionDescription,isFatal);
    }

    public void EndSession()
    {
        service.StopSession();
    }
}
