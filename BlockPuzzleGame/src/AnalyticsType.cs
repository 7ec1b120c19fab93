/// <summary>
/// Analytics service kind; AnalyticsManager skips the service whose type equals the block type.
/// </summary>
public enum AnalyticsType
{
	None,
	Localytics,
	Google,
	Unity,
	AppFlyer,
	Facebook
}
