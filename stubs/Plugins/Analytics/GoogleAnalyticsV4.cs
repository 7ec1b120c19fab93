// Stand-in for the Google Analytics v4 Unity plugin: hits (events, timings, screens, exceptions, transactions) are
// recorded in memory as text lines (GoogleAnalyticsV4.Hits).
using System.Collections.Generic;

public class GoogleAnalyticsV4
{
	public static readonly List<string> Hits = new List<string>();

	public void StartSession() { Hits.Add("session start"); }
	public void StopSession() { Hits.Add("session stop"); }
	public void LogScreen(string title) { Hits.Add("screen " + title); }
	public void LogException(string exceptionDescription, bool isFatal) { Hits.Add("exception " + exceptionDescription + " fatal=" + isFatal); }
	public void LogEvent(EventHitBuilder builder) { Hits.Add("event " + builder.Category + "/" + builder.Action + "/" + builder.Label); }
	public void LogTiming(TimingHitBuilder builder) { Hits.Add("timing " + builder.Category + "/" + builder.Name + "/" + builder.Label + "=" + builder.Interval); }

	public void LogTransaction(string transId, string affiliation, double revenue, double tax, double shipping, string currencyCode)
	{
		// Tax and shipping are left out of the recorded line, though the real plugin sends both
		// with the transaction hit.
		Hits.Add("transaction " + transId + " " + affiliation + " " + revenue + " " + currencyCode);
	}
}

public class EventHitBuilder
{
	public string Category, Action, Label;
	public EventHitBuilder SetEventCategory(string value) { Category = value; return this; }
	public EventHitBuilder SetEventAction(string value) { Action = value; return this; }
	public EventHitBuilder SetEventLabel(string value) { Label = value; return this; }
}

public class TimingHitBuilder
{
	public string Category, Name, Label;
	public long Interval;
	public TimingHitBuilder SetTimingCategory(string value) { Category = value; return this; }
	public TimingHitBuilder SetTimingInterval(long value) { Interval = value; return this; }
	public TimingHitBuilder SetTimingName(string value) { Name = value; return this; }
	public TimingHitBuilder SetTimingLabel(string value) { Label = value; return this; }
}
