/// <summary>
/// Special offer kinds, with Unknown at 0, then FirstPurchase and Holiday.
/// </summary>
public enum SharesType
{
	Unknown,
	FirstPurchase,
	Holiday
}
