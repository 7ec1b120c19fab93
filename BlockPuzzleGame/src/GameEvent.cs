/// <summary>
/// Game lifecycle events: Start 0, Paused 1 and GameOver 2.
/// </summary>
public enum GameEvent
{
	Start,
	Paused,
	GameOver
}
