/*
 * Central access point for shop and room balance data. It loads each category's collection asset
 * on demand, exposes the arrays inside, and releases the asset again. Each category follows one
 * lifecycle: a Load method fills the field, the matching property reads through it, and an Unload
 * method frees the asset and nulls the field. A property therefore needs its Load call first and
 * throws NullReferenceException after Unload. In-app queries are forwarded to the injected
 * ShopInAppItemsBalance.
 */
using SysCollection = System.Collections.Generic;
using WelmeTix;
using UnityEngine;

public class ShopItemsBalance
{
    #region Constants

    /// <summary>
    /// Resources-relative paths for the collection assets; the two room collections are loaded
    /// through ResourceManager rather than Resources.Load.
    /// </summary>
    private const string DefaultRoomPropCollectionPath = "Balance/Room/DefaultRoomPropCollection";
    private const string RoomPropCollectionPath = "Balance/Room/RoomPropCollection";
    private const string FoodCollectionPath = "Balance/Shop/FoodCollection";
    private const string ToyCollectionPath = "Balance/Shop/ToyCollection";
    /// <summary>
    /// Ends with a slash because LoadClothes appends the age and sex names directly, with no
    /// separator between them.
    /// </summary>
    private const string ClothCollectionsPath = "Balance/Shop/ClothCollections/";
    private const string PotionCollectionPath = "Balance/Shop/PotionCollection";
    private const string BoneCollectionPath = "Balance/Shop/BoneCollection";
    private const string CoinCollectionPath = "Balance/Shop/CoinCollection";
    private const string ExtraCollectionPath = "Balance/Shop/ExtraCollection";

    /// <summary>
    /// Folder prefixes for single item assets; each Load*ShopInfo method appends the item type's
    /// enum name.
    /// </summary>
    private const string FoodShopItemsPath = "Balance/Shop/Items/Foods/";
    private const string ClothShopItemsPath = "Balance/Shop/Items/Clothes/";
    private const string PotionShopItemsPath = "Balance/Shop/Items/Potions/";
    private const string ToyShopItemsPath = "Balance/Shop/Items/Toys/";

    #endregion

    #region Variables

    /// <summary>
    /// Set only by the constructor; both in-app getters dereference it.
    /// </summary>
    private readonly ShopInAppItemsBalance m_inappBalance;

    private RoomPropCollection m_defaultRoomProps;
    private RoomPropCollection m_roomProps;
    private FoodShopItemCollection m_foods;
    private ToyShopItemCollection m_toys;
    private ClothShopItemCollection m_clothes;
    private PotionShopItemCollection m_potions;
    private BoneShopItemCollection m_bones;
    private CoinShopItemCollection m_coins;
    private ExtraShopItemCollection m_extras;

    #endregion

    #region Constructor

    public ShopItemsBalance(ShopInAppItemsBalance inappBalance)
    {
        m_inappBalance = inappBalance;
    }

    #endregion

    #region Properties

    public RoomPreviewInfo[] DefaultRoomProps
    {
        get
        {
            return m_defaultRoomProps.Previews;
        }
    }

    /// <summary>
    /// m_roomProps is only assigned when LoadRoomProps runs with isAll true, so without such a call
    /// this throws NullReferenceException.
    /// </summary>
    public RoomPreviewInfo[] RoomProps
    {
        get
        {
            return m_roomProps.Previews;
        }
    }
    public ClothShopItemInfo[] Clothes
    {
        get
        {
            return m_clothes.Clothes;
        }
    }

    public FoodShopItemInfo[] Foods
    {
        get
        {
            return m_foods.Foods;
        }
    }

    public ToyShopItemInfo[] Toys
    {
        get
        {
            return m_toys.Toys;
        }
    }

    public PotionShopItemInfo[] Potions
    {
        get
        {
            return m_potions.Potions;
        }
    }

    public TamabonesShopItemInfo[] Bones
    {
        get
        {
            return m_bones.Bones;
        }
    }

    public CoinsShopItemInfo[] Coin
    {
        get
        {
            return m_coins.Coins;
        }
    }

    public ExtraShopItemInfo[] Extras
    {
        get
        {
            return m_extras.Extras;
        }
    }

    /// <summary>
    /// Comes from the same asset as Extras, so it needs LoadExtras and is cleared by UnloadExtras.
    /// </summary>
    public PackageShopItemInfo[] Packages
    {
        get
        {
            return m_extras.Packages;
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Delegates to ShopInAppItemsBalance, whose First lookup throws InvalidOperationException for
    /// a product type it does not list.
    /// </summary>
    public int GetInappItemCount(PurchaseProductType productType)
    {
        return m_inappBalance.GetInappItemCount(productType);
    }

    public float GetInappItemPrice(PurchaseProductType productType)
    {
        return m_inappBalance.GetInappItemPrice(productType);
    }

    /// <summary>
    /// Always loads the default set, and also loads the full set when isAll is true; both go
    /// through ResourceManager.LoadRoomAsset.
    /// </summary>
    public void LoadRoomProps(bool isAll)
    {
        RoomPropCollection loadAsset = SingletonManual<ResourceManager>.Instance.LoadRoomAsset<RoomPropCollection>(DefaultRoomPropCollectionPath);
        m_defaultRoomProps = loadAsset;
        if (isAll)
        {
            loadAsset = SingletonManual<ResourceManager>.Instance.LoadRoomAsset<RoomPropCollection>(RoomPropCollectionPath);
            m_roomProps = loadAsset;
        }
    }

    public void LoadFoods()
    {
        // Resources.Load returns null when no asset of this type exists at the path, which leaves
        // m_foods null so that Foods then throws.
        FoodShopItemCollection resource = (FoodShopItemCollection)Resources.Load(FoodCollectionPath, typeof(FoodShopItemCollection));
        m_foods = resource;
    }

    public void LoadToys()
    {
        ToyShopItemCollection resource = (ToyShopItemCollection)Resources.Load(ToyCollectionPath, typeof(ToyShopItemCollection));
        m_toys = resource;
    }

    public void LoadClothes(AnimalAge age, AnimalSex sex)
    {
        // Joins the parts with no separator: age A and sex S give
        // Balance/Shop/ClothCollections/AS, so each collection's file name must be the two enum
        // names joined together.
        string path = string.Format("{0}{1}{2}", ClothCollectionsPath, age.ToString(), sex.ToString());
        ClothShopItemCollection loadFromAgeFolder = SingletonManual<ResourceManager>.Instance.LoadAgeAsset<ClothShopItemCollection>(age, path);
        m_clothes = loadFromAgeFolder;
    }

    public void LoadPotions()
    {
        PotionShopItemCollection resource = (PotionShopItemCollection)Resources.Load(PotionCollectionPath, typeof(PotionShopItemCollection));
        m_potions = resource;
    }

    public void LoadBones()
    {
        BoneShopItemCollection resource = (BoneShopItemCollection)Resources.Load(BoneCollectionPath, typeof(BoneShopItemCollection));
        m_bones = resource;
    }

    public void LoadCoins()
    {
        CoinShopItemCollection resource = (CoinShopItemCollection)Resources.Load(CoinCollectionPath, typeof(CoinShopItemCollection));
        m_coins = resource;
    }

    public void LoadExtras()
    {
        ExtraShopItemCollection resource = (ExtraShopItemCollection)Resources.Load(ExtraCollectionPath, typeof(ExtraShopItemCollection));
        m_extras = resource;
    }

    /// <summary>
    /// m_defaultRoomProps is unloaded without a check, while m_roomProps is checked because only
    /// the isAll path assigns it.
    /// </summary>
    public void UnloadRoomProps()
    {
        Resources.UnloadAsset(m_defaultRoomProps);
        m_defaultRoomProps = null;
        if (m_roomProps != null)
        {
            Resources.UnloadAsset(m_roomProps);
            m_roomProps = null;
        }
    }

    public void UnloadFood()
    {
        Resources.UnloadAsset(m_foods);
        m_foods = null;
    }

    public void UnloadToys()
    {
        Resources.UnloadAsset(m_toys);
        m_toys = null;
    }

    public void UnloadCloth()
    {
        Resources.UnloadAsset(m_clothes);
        m_clothes = null;
    }

    public void UnloadPotions()
    {
        Resources.UnloadAsset(m_potions);
        m_potions = null;
    }

    public void UnloadBones()
    {
        Resources.UnloadAsset(m_bones);
        m_bones = null;
    }

    public void UnloadCoins()
    {
        Resources.UnloadAsset(m_coins);
        m_coins = null;
    }

    public void UnloadExtras()
    {
        Resources.UnloadAsset(m_extras);
        m_extras = null;
    }


    /// <summary>
    /// Loads one food asset by enum name, for example Balance/Shop/Items/Foods/X for a type named
    /// X; the result is independent of m_foods and is not unloaded by this class.
    /// </summary>
    public FoodShopItemInfo LoadFoodShopInfo(FoodType type)
    {
        string foodPath = string.Format("{0}{1}", FoodShopItemsPath, type.ToString());
        return (FoodShopItemInfo)Resources.Load(foodPath, typeof(FoodShopItemInfo));
    }

    /// <summary>
    /// Takes age and sex from the dress type itself and joins the parts with slashes, giving
    /// Balance/Shop/Items/Clothes/A/S/T, unlike the collection path built in LoadClothes.
    /// </summary>
    public ClothShopItemInfo LoadClothShopInfo(AnimalDressType type)
    {
        AnimalAge age = type.GetAnimalAge();
        AnimalSex sex = type.GetAnimalSex();
        string clothesPath = string.Format("{0}{1}/{2}/{3}", ClothShopItemsPath, age.ToString(), sex.ToString(), type.ToString());
        return SingletonManual<ResourceManager>.Instance.LoadAgeAsset<ClothShopItemInfo>(age, clothesPath);
    }
    public PotionShopItemInfo LoadPotionShopInfo(PotionType type)
    {
        string potionPath = string.Format("{0}{1}", PotionShopItemsPath, type.ToString());
        return (PotionShopItemInfo)Resources.Load(potionPath, typeof(PotionShopItemInfo));
    }

    /// <summary>
    /// Returns null when no ToyShopItemInfo exists at the built path.
    /// </summary>
    public ToyShopItemInfo LoadToyShopInfo(ToyType toyType)
    {
        string toyPath = string.Format("{0}{1}", ToyShopItemsPath, toyType.ToString());
        return (ToyShopItemInfo)Resources.Load(toyPath, typeof(ToyShopItemInfo));
    }
    #endregion
}
