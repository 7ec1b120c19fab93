// Stand-in for the AppsFlyer attribution SDK: rich events are recorded in memory (AppsFlyer.Events).
using System.Collections.Generic;

public static class AppsFlyer
{
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public static void setIsDebug(bool isDebug) { }
	public static void init(string devKey) { }
	public static void setAppID(string appId) { }
	public static void getConversionData() { }

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
	}
}
