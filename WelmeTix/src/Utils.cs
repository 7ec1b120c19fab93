/*
 * Shared enums: reasons a connection ends, with fixed numeric codes, and a dog's sex.
 */
namespace WelmeTix
{
	public enum DisconnectReason
	{
		None						= 0,
		OutOfSyncWithServer			= 1,
		Forbidden					= 2,
		NoSessionForClient			= 3,
		AlreadyPlayingThisGame		= 4,
		AlreadyPlayingOtherGame		= 5,
		NotPlayingThisGame          = 6,
	};

	public enum DogSex
	{
		Male,
		Female
	}
}
