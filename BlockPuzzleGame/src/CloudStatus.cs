/// <summary>
/// Cloud availability states: Available, Unauthed, or NoInternet.
/// </summary>
public enum CloudStatus
{
	Available,
	Unauthed,
	NoInternet
}
