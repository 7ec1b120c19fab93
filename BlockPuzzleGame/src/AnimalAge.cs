/// <summary>
/// Growth stage of the pet, youngest first. The numbers are saved and the names build resource
/// paths and localization keys, so neither may change.
/// </summary>
public enum AnimalAge
{
	Puppy = 0,
	Teenager = 1,
	Adult = 2,
	Old = 3
}
