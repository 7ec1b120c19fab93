/// <summary>
/// Clip indices of the Dish Defense mini-game's SoundObject.
/// </summary>
public static class EnumsDishDefense
{
	public enum SoundType
	{
		HitEnemy,
		DestroyEnemy,
		GameOver
	}

	public enum MusicType
	{
		Main
	}
}
