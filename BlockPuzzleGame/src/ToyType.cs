
/// <summary>
/// Toy kinds where None, at 0, carries the BalanceSkip attribute.
/// </summary>
public enum ToyType
{
	[BalanceSkip] None,
	Ball,
	Frisbee,
	Bone,
	Baloon,
	Slipper,
	RingToy
}
