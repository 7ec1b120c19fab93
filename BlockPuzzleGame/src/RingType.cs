/// <summary>
/// Ring sizes: BIG_RING 0, NORMAL_RING 1 and SMALL_RING 2.
/// </summary>
public enum RingType
{
	BIG_RING,
	NORMAL_RING,
	SMALL_RING
}
