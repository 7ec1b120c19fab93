/// <summary>
/// Asset bundle error codes where Stopped (1) and Internet (2) are single bits, and Saving (3)
/// equals both combined.
/// </summary>
public enum AssetBundleErrorType
{
	None = 0,
	Stopped = 1 << 0,
	Internet = 1 << 1,
	Saving = 3
}
