
/// <summary>
/// Props for the right room group, from Tent at 0 to GhostChair at 8.
/// </summary>
public enum RoomGroupRightPropType
{
	Tent,
	Rocket,
	Bag,
	Castle,
	Chair,
	Cupboard,
	Rocker,
	Wood,
	GhostChair
}
