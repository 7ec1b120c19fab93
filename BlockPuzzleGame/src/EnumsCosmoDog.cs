/// <summary>
/// Clip indices of the Cosmo Dog mini-game's SoundObject.
/// </summary>
public static class EnumsCosmoDog
{
	public enum SoundType
	{
		Obstacle
	}
}
