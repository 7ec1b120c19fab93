/// <summary>
/// Ordered cut-treatment steps: Wipe, Iodine, Patch, then Complete at 3.
/// </summary>
public enum DogCutStatus
{
	Wipe,
	Iodine,
	Patch,
	Complete
}
