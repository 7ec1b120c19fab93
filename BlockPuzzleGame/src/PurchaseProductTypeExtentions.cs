/*
 * Classifies purchase product types. IsCoins returns true for the eight coin packs and false for
 * the food and cloth packs. ToExtraItemType maps those two packs to their extra item types. Each
 * method throws for any type it does not list, including FirstPurchase and HaloweenPackage.
 */
using System;

public static class PurchaseProductTypeExtentions
{
    public static bool IsCoins(this PurchaseProductType _this)
    {
        switch (_this)
        {
        case PurchaseProductType.Small1Package:
        case PurchaseProductType.Small2Package:
        case PurchaseProductType.Small3Package:
        case PurchaseProductType.MediumPackage:
        case PurchaseProductType.LargePackage:
        case PurchaseProductType.Huge1Package:
        case PurchaseProductType.Huge2Package:
        case PurchaseProductType.Huge3Package:
            return true;
        case PurchaseProductType.FoodPackage:
        case PurchaseProductType.ClothPackage:
            return false;
        default:
            // The exception message includes the enum value's name.
            throw new Exception("Unknown purchase type '" + _this + "'");
        }
    }

    public static ExtraItemType ToExtraItemType(this PurchaseProductType _this)
    {
        switch (_this)
        {
        case PurchaseProductType.FoodPackage:
            return ExtraItemType.FoodPack;
        case PurchaseProductType.ClothPackage:
            return ExtraItemType.ClothPack;
        }
        // Reached for every type other than the food and cloth packs.
        throw new Exception("Unknown extra purchase type '" + _this + "'");
    }
}
