/// <summary>
/// Kind of a pet behaviour component. The names are saved as PlayerPrefs keys and are the animator
/// state tags of each behaviour, so they may not be renamed.
/// </summary>
public enum AnimalBehaviourType
{
	Unknown = 0,
	Idle,
	HeadTracking,
	Denied,
	LevelUp,
	MarketPose,
	ClothPosing,
	CameraLick,
	ScratchTummy,
	Stimulation,
	Food,
	Disease,
	HealingPills,
	HappinesPlay,
	HappinesToilet,
	HappinesFeed,
	HappinesSleep,
	Bark,
	SitDown,
	GivePaw,
	Somersault,
	LieDown,
	Dance1,
	Dance2,
	Dance3,
	Dance4,
	Dance5,
	DanceFull
}
