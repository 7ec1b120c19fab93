
/// <summary>
/// Extra purchasable items, from DogNanny at 0 through Gift at 5.
/// </summary>
public enum ExtraItemType
	{
		DogNanny,
		Potion,
		FoodPack,
		ClothPack,
		TVShow,
		Gift
}
