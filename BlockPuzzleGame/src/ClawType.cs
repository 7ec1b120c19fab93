/// <summary>
/// Claw care stages, from LongClaw at 0 to Complete at 2.
/// </summary>
public enum ClawType
{
	LongClaw,
	NeedBuffing,
	Complete
}
