/// <summary>
/// Quest kinds numbered from 1 where 13 is skipped, so RubMyBelly is 14 and ChangeCloth is 15.
/// </summary>
public enum QuestType
{
	PhotoWhenEat = 1,
	PhotoWhenSleep,
	PhotoWhenPlay,
	PhotoInMyRoom,
	PhotoWhenStratch,
	PhotoSelfie,
	PhotoinAr,
	PhotoWhenPlayBall,
	PhotoWhenPlayBone,
	PhotoWhenPlayFrisbee,
	EatMeToday,
	ToiletToday,
	RubMyBelly = 14,
	ChangeCloth
}
