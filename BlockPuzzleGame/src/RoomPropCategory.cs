/// <summary>
/// Room prop slots: Wall, Window, and the left and right groups.
/// </summary>
public enum RoomPropCategory
{
	Wall,
	Window,
	GroupLeft,
	GroupRight
}
