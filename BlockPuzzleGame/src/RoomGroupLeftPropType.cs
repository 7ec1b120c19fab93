
/// <summary>
/// Props for the left room group, from Board at 0 to Pumpkin at 8.
/// </summary>
public enum RoomGroupLeftPropType
{
	Board,
	Piano,
	Box,
	Cactus,
	Drums,
	Hammock,
	Lootcrate,
	Skate,
	Pumpkin
}
