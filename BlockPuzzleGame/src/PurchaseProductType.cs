/// <summary>
/// Purchasable product kinds, with Unknown at 0 ahead of the sized and special packages.
/// </summary>
public enum PurchaseProductType
{
	Unknown,
	Small1Package,
	Small2Package,
	Small3Package,
	MediumPackage,
	LargePackage,
	Huge1Package,
	Huge2Package,
	Huge3Package,
	FoodPackage, 
	ClothPackage, 
	FirstPurchase,
	HaloweenPackage
}
