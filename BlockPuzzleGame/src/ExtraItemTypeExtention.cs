/// <summary>
/// Методы расширения для ExtraItemType
/// </summary>
public static class ExtraItemTypeExtention
{
    /// <summary>
    /// Перевести тип приобретения в тип покупки
    /// </summary>
    /// <param name="_this">Тип приобретения</param>
    /// <returns>Тип покупки</returns>
    /// <exception cref="System.Exception">Не поддерживаемый тип</exception>
    public static PurchaseProductType ToPurchaseType(this ExtraItemType _this)
    {
        // Only packs have a purchase type; DogNanny and any new item throw here, so callers should
        // check IsPackage first.
        switch (_this)
        {
            case ExtraItemType.FoodPack:
                return PurchaseProductType.FoodPackage;

            case ExtraItemType.ClothPack:
                return PurchaseProductType.ClothPackage;

            default:
                throw new System.Exception($"Unsupported extra item type '{_this}'");
        }
    }

    /// <summary>
    /// Перевести тип приобретения в тип сообщения
    /// </summary>
    /// <param name="_this">Тип приобретения</param>
    /// <returns>Тип сообщения</returns>
    /// <exception cref="System.Exception">Не поддерживаемый тип</exception>
    public static MessageBoardType ToMessageType(this ExtraItemType _this)
    {
        // Every item type shown has a confirmation message; a new ExtraItemType throws here until
        // a case is added.
        switch (_this)
        {
            case ExtraItemType.DogNanny:
                return MessageBoardType.ExtraItemBuyConfirmation;

            case ExtraItemType.FoodPack:
                return MessageBoardType.FoodPackBuyConfirmation;

            case ExtraItemType.ClothPack:
                return MessageBoardType.ClothPackBuyConfirmation;

            default:
                throw new System.Exception($"Unsupported extra item type '{_this}'");
        }
    }

    /// <summary>
    /// Является ли пак
    /// Y - True
    /// N - False
    /// </summary>
    /// <param name="_this">Тип приобретения</param>
    /// <returns>Y - является паком, N - не является паком</returns>
    public static bool IsPackage(this ExtraItemType _this)
    {
        switch (_this)
        {
            case ExtraItemType.FoodPack:
            case ExtraItemType.ClothPack:
                return true;

            default:
                return false;
        }
    }
}
