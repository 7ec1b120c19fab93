/// <summary>
/// Daily quest lifecycle states, from NeedActivate at 0 to NeedRewarded at 3.
/// </summary>
public enum DailyQuestStatus
{
	NeedActivate,
	Activate,
	Complete,
	NeedRewarded
}
