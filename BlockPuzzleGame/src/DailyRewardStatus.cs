/// <summary>
/// Daily reward states: Complete, NeedRestore or NeedReward, valued 0 to 2.
/// </summary>
public enum DailyRewardStatus
{
	Complete,
	NeedRestore,
	NeedReward
}
