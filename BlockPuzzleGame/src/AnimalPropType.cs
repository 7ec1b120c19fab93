
/// <summary>
/// Props an animal scene can show, from plates and toys to reward markers.
/// </summary>
public enum AnimalPropType
{
	Plate1,
	Plate2,
	Bowl,
	BowlRefuse,
	Ball,
	Frisbee,
	Bone,
	Puddle,
	Reward1,
	Reward2,
	PlayFail,
	Baloon,
	Slipper,
	RingToy
}
