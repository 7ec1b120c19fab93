using System.Collections.Generic;
using UnityEngine.Purchasing;

/// <summary>
/// Available analytics services.
/// </summary>
public interface IAnalyticsService
{
	/// <summary>
	/// Expected to be called before any logging method.
	/// </summary>
	void Initialize();
	/// <summary>
	/// Returns the type of current analytics service provider.
	/// </summary>
	/// <returns>The analytics type.</returns>
	AnalyticsType GetAnalyticsType();
	/// <summary>
	/// Record a game-specific event. This function can record arbitrary events and their counts which occur during a game.
	/// Examples of game-specific values could be "PowerupUsed" or "EnterWarpZone".
	/// </summary>
	/// <param name="customEventName">Custom event name.</param>
	void CustomEvent(string customEventName);

	/// <summary>
	/// Record a game-specific event with dictionary data.
	/// </summary>
	/// <param name="customEventName">Custom event name.</param>
	/// <param name="eventData">dictionary containing custom event data.</param>
	void CustomEvent(string customEventName, Dictionary<string, object> eventData);

	/// <summary>
	/// Record a game-specific event with a certain value.
	/// </summary>
	/// <param name="customEventName">Custom event name.</param>
	/// <param name="paramName">Name of the parameter which you want to record.</param>
	/// <param name="paramValue">Parameter to be recorded. This argument can be a string or Int32.</param>
	void CustomEvent(string customEventName, string paramName, object paramValue);

	/// <summary>
	/// Record a game-specific transaction event (purchase).
	/// </summary>
	/// <param name="transactionId">Transaction identifier.</param>
	/// <param name="productId">Product identifier.</param>
	/// <param name="price">Price.</param>
	/// <param name="currency">Currency ISO-4217 string format</param>
	/// <param name="receipt">Receipt.</param>
	/// <param name="signature">Signature.</param>
	void Transaction(string transactionId, string productId, float price, string currency, string receipt, string signature);

	/// <summary>
	/// Logs time interval between game events.
	/// </summary>
	/// <param name="timingCategory">Timing category.</param>
	/// <param name="timingInterval">Timing interval.</param>
	/// <param name="timingName">Timing name.</param>
	/// <param name="timingLabel">Timing label.</param>
	void LogTiming(string timingCategory, double timingInterval, string timingName, string timingLabel);

	/// <summary>
	/// Records purchase transaction in the analytics.
	/// </summary>
	/// <param name="purchase">PurchaseEventArgs.</param>
	void SendPurchase(PurchaseEventArgs purchase);

	/// <summary>
	/// Logs the screen view.
	/// </summary>
	/// <param name="title">Title.</param>
	void LogScreen(string title);

	/// <summary>
	/// Logs the exception.
	/// </summary>
	/// <param name="exceptionDescription">Exception description.</param>
	/// <param name="isFatal">If set to <c>true</c> is fatal.</param>
	void LogException(string exceptionDescription, bool isFatal);

	/// <summary>
	/// Closes the analytics session.
	/// </summary>
	void EndSession();
}
