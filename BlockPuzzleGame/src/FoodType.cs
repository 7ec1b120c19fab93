
/// <summary>
/// Food kinds starting with None at 0; None, Donut and Pie carry the BalanceSkip attribute.
/// </summary>
public enum FoodType
{
	[BalanceSkip] None,
	Burger,
	[BalanceSkip] Donut,
	Bananas,
	Hotdog,
	Spaghetti,
	Ribs,
	Sandwich,
	Pizza,
	Cheburek,
	Cherries,
	Chicken,
	ChickenLeg,
	Cookies,
	Egg,
	Icecream,
	Orange,
	Pancake,
	Peach,
	Pears,
	Pelmeni,
	[BalanceSkip] Pie,
	SalmonSteak,
	Sushi,
	HalloweenPie
}
