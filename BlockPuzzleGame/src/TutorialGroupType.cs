/// <summary>
/// Tutorial groups numbered from 0, with UnboxDog first and Shower last at 7.
/// </summary>
public enum TutorialGroupType
{
	UnboxDog = 0,
	UseDogAR,
	MainButtons,
	ShopPanel,
	HumanFood,
	Selfie,
	Map,
	Shower
}
