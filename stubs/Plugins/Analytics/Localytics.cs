// Stand-in for the Localytics SDK (LocalyticsUnity): tagged events and screens are recorded in memory (Localytics.Events).
using System.Collections.Generic;

namespace LocalyticsUnity
{
	public static class Localytics
	{
		public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

		public static bool LoggingEnabled { get; set; }

		public static void RegisterForAnalyticsEvents() { }
		public static void RegisterForMessagingEvents() { }
		public static void RegisterForLocationEvents() { }
		public static void UnregisterForAnalyticsEvents() { }
		public static void UnregisterForMessagingEvents() { }
		public static void UnregisterForLocationEvents() { }
		public static void OpenSession() { }
		public static void CloseSession() { }
		public static void Upload() { }
		public static void SetCustomDimension(int dimension, string value) { }

		/// <summary>
		/// The customer value increase is ignored here, whereas Localytics adds it to the
		/// customer's lifetime value.
		/// </summary>
		public static void TagEvent(string eventName, Dictionary<string, string> attributes, long customerValueIncrease)
		{
			Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, attributes));
		}

		public static void TagScreen(string screen)
		{
			Events.Add(new KeyValuePair<string, Dictionary<string, string>>("screen:" + screen, null));
		}
	}
}
