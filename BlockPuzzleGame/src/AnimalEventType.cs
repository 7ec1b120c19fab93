/// <summary>
/// Names two steps of an animal's hide-food event, valued 0 and 1.
/// </summary>
public enum AnimalEventType
{
	HideFoodStep1,
	HideFoodStep2
}
