/*
 * Persists the player's inventory, voice keywords, ad counters and flags through PlayerPrefsImpl,
 * and owns one AnimalBehaviourSettings whose Load and Save are called last. The constructor
 * creates empty dictionaries and three None slots each for food and toys. Load clears those
 * dictionaries and refills them from the type lists of the BalanceManager singleton, so that
 * singleton must exist before Load runs; Save writes back whatever entries the dictionaries then
 * hold. Shop ads are limited to AdsShopCount per calendar day, refilled lazily by
 * IsCanWatchShopAds. The sleep-restore ad counts as used for 24 hours after it is marked.
 * IsThisNewPlayer caches a one-time verdict in IsNewPlayer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class AnimalInfoSettings
{
	#region Constant

    /// <summary>
    /// Shop ads allowed per calendar day. IsCanWatchShopAds refills ShopWatchADS to this when the
    /// date changes, and Load uses it when no count is stored.
    /// </summary>
    private const int AdsShopCount = 3;
    /// <summary>
    /// 0 means not yet decided; 1 makes IsThisNewPlayer return true and 2 makes it return false.
    /// IsThisNewPlayer sets it and Save stores it.
    /// </summary>
    public int IsNewPlayer;
    public bool isLevelChangedFlag;
	public const string DefaultUserKeyWordGame = "";
	public const string DefaultUserKeyWordNight = "";
	public const string DefaultUserKeyWordWC = "";
	public const string DefaultUserKeyWordEat = "";
	public const string DefaultUserKeyWordName = "";
	public const string DefaultUserKeyWordWalk = "";
	public const string DefaultUserKeyWordBark = "";
	public const string DefaultUserKeyWordSitDown = "";
	public const string DefaultUserKeyWordGivePaw = "";
	public const string DefaultUserKeyWordSomersault = "";
	public const string DefaultUserKeyWordLieDown = "";
	public const string DefaultUserKeyWordDance1 = "";
	public const string DefaultUserKeyWordDance2 = "";
	public const string DefaultUserKeyWordDance3 = "";
	public const string DefaultUserKeyWordDance4 = "";
	public const string DefaultUserKeyWordDance5 = "";
	public const string DefaultUserKeyWordDanceFull = "";
	public const int DefaultTamabonesCount = 5;
	public const bool DefaultOwnClothTypeValue = false;
	public const int DefaultFoodTypeCount = 0;
	public const int DefaultToyTypeCount = 0;
    public const int DefaultToyBaloonCount = 20;
    public const int DefaultToyBallCount = 15;
    public const int DefaultToyFrisbeeCount = 10;
	public const FoodType DefaultSelectedFoodValue = FoodType.None;
	/// <summary>
	/// A stored value of -1 means the toy slot was never saved; Load replaces it with that slot's
	/// starting toy.
	/// </summary>
	public const int DefaultSelectedToyValue = -1;
	public const int DefaultPotionTypeCount = 0;
	public const bool DefaultIsAgePermanent = false;
	public const bool DefaultIsPlayerChooseDog = false;
	public const bool DefaultIsDogNannyActive = false;

	/// <summary>
	/// Starting toys for selected slots 0, 1 and 2 when no selection is stored.
	/// </summary>
	private const ToyType FirstSlotToyType = ToyType.Ball;
	private const ToyType SecondSlotToyType = ToyType.Frisbee;
	private const ToyType ThirdSlotToyType = ToyType.Baloon;

	private const string UserKeyWordGameName = "UserKeyWordGame";
	private const string UserKeyWordNightName = "UserKeyWordNight";
	private const string UserKeyWordWCName = "UserKeyWordWC";
	private const string UserKeyWordEatName = "UserKeyWordEat";
	private const string UserKeyWordNameName = "UserKeyWordName";
	private const string UserKeyWordWalkName = "UserKeyWordWalk";
	private const string UserKeyWordBarkName = "UserKeyWordBark";
	private const string UserKeyWordSitDownName = "UserKeyWordSitDown";
	private const string UserKeyWordGivePawName = "UserKeyWordGivePaw";
	private const string UserKeyWordSomersaultName = "UserKeyWordSomersault";
	private const string UserKeyWordLieDownName = "UserKeyWordLieDown";
	private const string UserKeyWordDance1Name = "UserKeyWordDance1";
	private const string UserKeyWordDance2Name = "UserKeyWordDance2";
	private const string UserKeyWordDance3Name = "UserKeyWordDance3";
	private const string UserKeyWordDance4Name = "UserKeyWordDance4";
	private const string UserKeyWordDance5Name = "UserKeyWordDance5";
	private const string UserKeyWordDanceFullName = "UserKeyWordDanceFull";
	private const string TamabonesCountName = "TamabonesCount";
	private const string ClothTypePrefixName = "ClothType";
	private const string FoodTypePrefixName = "FoodType";
	private const string ToyTypePrefixName = "ToyType";
	private const string SelectedFoodPrefixName = "SelectedFood";
	private const string SelectedToyPrefixName = "SelectedToy";
	private const string PotionTypePrefixName = "PotionType";
	private const string IsAgePermanentName = "IsAgePermanent";
	private const string IsPlayerChooseDogName = "IsPlayerChooseDog";
    private const string IsNewPlayerName = "IsNewPlayerName";
	private const string IsDogNannyActiveName = "IsDogNannyActive";

	#endregion

	/// <summary>
	/// Time of the last shop ad spend or daily refill. IsCanWatchShopAds compares only its calendar
	/// date.
	/// </summary>
	private DateTime LastShopAdsTime { get; set; }
    /// <summary>
    /// Shop ads left on the date of LastShopAdsTime.
    /// </summary>
    private int ShopWatchADS { get; set; }
    public bool IsSleepRestoreAdsUsed
    {
        get
        {
            // True for 24 hours after being marked: marked at 20:00, still true at 19:59 the next
            // day, false from 20:00. The default DateTime lies so far in the past that an unset
            // time reads false.
            return (DateTime.Now - LastSleepRestoreAdsTime).TotalDays < 1;
        }
        set
        {
            // Setting false writes the default DateTime, which clears the flag at once.
            LastSleepRestoreAdsTime = value ? System.DateTime.Now : new DateTime();
        }
    }
    private DateTime LastSleepRestoreAdsTime { get; set; }

	#region Properties

	public string UserKeyWordGame
	{
		get;
		set;
	}

	public string UserKeyWordNight
	{
		get;
		set;
	}

	public string UserKeyWordWC
	{
		get;
		set;
	}

	public string UserKeyWordEat
	{
		get;
		set;
	}

	public string UserKeyWordName
	{
		get;
		set;
	}

	public string UserKeyWordWalk
	{
		get;
		set;
	}

	public string UserKeyWordBark
	{
		get;
		set;
	}

	public string UserKeyWordSitDown
	{
		get;
		set;
	}

	public string UserKeyWordGivePaw
	{
		get;
		set;
	}

	public string UserKeyWordSomersault
	{
		get;
		set;
	}

	public string UserKeyWordLieDown
	{
		get;
		set;
	}

	public string UserKeyWordDance1
	{
		get;
		set;
	}

	public string UserKeyWordDance2
	{
		get;
		set;
	}

	public string UserKeyWordDance3
	{
		get;
		set;
	}

	public string UserKeyWordDance4
	{
		get;
		set;
	}

	public string UserKeyWordDance5
	{
		get;
		set;
	}

	public string UserKeyWordDanceFull
	{
		get;
		set;
	}

	public int TamabonesCount
	{
		get;
		set;
	}

	/// <summary>
	/// Ownership per cloth type. After Load its keys are exactly BalanceManager.ClothTypes.
	/// </summary>
	public Dictionary<AnimalDressType, bool> OwnClothes
	{
		get;
		private set;
	}

	public Dictionary<FoodType, int> FoodCount
	{
		get;
		private set;
	}

	public Dictionary<ToyType, int> ToyCount
	{
		get;
		private set;
	}

	/// <summary>
	/// Three food slots indexed 0 to 2. The array length fixes how many slot keys Load and Save
	/// read and write.
	/// </summary>
	public FoodType[] SelectedFood
	{
		get;
		private set;
	}

	public ToyType[] SelectedToys
	{
		get;
		private set;
	}

	public Dictionary<PotionType, int> PotionCount
	{
		get;
		private set;
	}

	public bool IsAgePermanent
	{
		get;
		set;
	}

	public bool IsPlayerChooseDog
	{
		get;
		set;
	}

    public bool IsDogNannyActive
	{
		get;
		set;
	}

	public AnimalBehaviourSettings AnimalBehaviourSettings
	{
		get;
		private set;
	}

	#endregion

	#region Methods

	/// <summary>
	/// Collections stay empty until Load, but the slot arrays start filled with None so they can be
	/// read before any load.
	/// </summary>
	public AnimalInfoSettings()
	{
		AnimalBehaviourSettings = new AnimalBehaviourSettings();

        OwnClothes = new Dictionary<AnimalDressType, bool>();
        FoodCount = new Dictionary<FoodType, int>();
        ToyCount = new Dictionary<ToyType, int>();

        SelectedFood = new FoodType[3];
        for (int nFoodSlot = 0; nFoodSlot < SelectedFood.Length; nFoodSlot++)
        {
            SelectedFood[nFoodSlot] = FoodType.None;
        }

        SelectedToys = new ToyType[3];
        for (int nToySlot = 0; nToySlot < SelectedToys.Length; nToySlot++)
        {
            SelectedToys[nToySlot] = ToyType.None;
        }

        PotionCount = new Dictionary<PotionType, int>();
	}

	public void Load(PlayerPrefsImpl prefsImpl)
	{
		UserKeyWordGame = prefsImpl.GetString(UserKeyWordGameName, DefaultUserKeyWordGame);
		UserKeyWordNight = prefsImpl.GetString(UserKeyWordNightName, DefaultUserKeyWordNight);
		UserKeyWordWC = prefsImpl.GetString(UserKeyWordWCName, DefaultUserKeyWordWC);
		UserKeyWordEat = prefsImpl.GetString(UserKeyWordEatName, DefaultUserKeyWordEat);
		UserKeyWordName = prefsImpl.GetString(UserKeyWordNameName, DefaultUserKeyWordName);
		UserKeyWordWalk = prefsImpl.GetString(UserKeyWordWalkName, DefaultUserKeyWordWalk);
		UserKeyWordBark = prefsImpl.GetString(UserKeyWordBarkName, DefaultUserKeyWordBark);
		UserKeyWordSitDown = prefsImpl.GetString(UserKeyWordSitDownName, DefaultUserKeyWordSitDown);
		UserKeyWordGivePaw = prefsImpl.GetString(UserKeyWordGivePawName, DefaultUserKeyWordGivePaw);
		UserKeyWordSomersault = prefsImpl.GetString(UserKeyWordSomersaultName, DefaultUserKeyWordSomersault);
		UserKeyWordLieDown = prefsImpl.GetString(UserKeyWordLieDownName, DefaultUserKeyWordLieDown);
		UserKeyWordDance1 = prefsImpl.GetString(UserKeyWordDance1Name, DefaultUserKeyWordDance1);
		UserKeyWordDance2 = prefsImpl.GetString(UserKeyWordDance2Name, DefaultUserKeyWordDance2);
		UserKeyWordDance3 = prefsImpl.GetString(UserKeyWordDance3Name, DefaultUserKeyWordDance3);
		UserKeyWordDance4 = prefsImpl.GetString(UserKeyWordDance4Name, DefaultUserKeyWordDance4);
		UserKeyWordDance5 = prefsImpl.GetString(UserKeyWordDance5Name, DefaultUserKeyWordDance5);
		UserKeyWordDanceFull = prefsImpl.GetString(UserKeyWordDanceFullName, DefaultUserKeyWordDanceFull);
        // With nothing stored, the player starts with the full daily allowance.
        ShopWatchADS = prefsImpl.GetInt32("ShopWatchADS", AdsShopCount);
        // The current value is passed as its own default. On a first Load that is the default
        // DateTime, so the next IsCanWatchShopAds sees a different date and refills the count.
        LastShopAdsTime = prefsImpl.GetDateTime("LastShopAdsTime", LastShopAdsTime);
		TamabonesCount = prefsImpl.GetInt32(TamabonesCountName, DefaultTamabonesCount);

		OwnClothes.Clear();
		// Only cloth types listed by BalanceManager are loaded. Stored keys for any other type are
		// not read and are absent from the dictionary afterwards.
		foreach (AnimalDressType type in SingletonGameObjectManual<BalanceManager>.Instance.ClothTypes)
		{
			bool value = prefsImpl.GetBoolean(ClothTypePrefixName + type.ToString(), DefaultOwnClothTypeValue);
			OwnClothes.Add(type, value);
		}

		FoodCount.Clear();
		foreach (FoodType foodType in SingletonGameObjectManual<BalanceManager>.Instance.FoodTypes)
		{
			int value = prefsImpl.GetInt32(FoodTypePrefixName + foodType.ToString(), DefaultFoodTypeCount);
			// Donut and Pie always load as 0: their stored values are read and then not used.
			if (foodType == FoodType.Donut || foodType == FoodType.Pie)
			{
				FoodCount.Add(foodType, 0);
			}
			else
			{
				FoodCount.Add(foodType, value);
			}
		}

		ToyCount.Clear();
		foreach (ToyType toyType in SingletonGameObjectManual<BalanceManager>.Instance.ToyTypes)
		{
			// Starting counts when nothing is stored: Ball 15, Frisbee 10, Baloon 20, and 0 for
			// every other toy.
			int defaultValue = 0;
			switch(toyType)
			{
				case ToyType.Ball:
					defaultValue = DefaultToyBallCount;
					break;
				case ToyType.Frisbee:
					defaultValue = DefaultToyFrisbeeCount;
					break;
				case ToyType.Baloon:
					defaultValue = DefaultToyBaloonCount;
					break;
				default:
					defaultValue = DefaultToyTypeCount;
					break;
			}

			int value = prefsImpl.GetInt32(ToyTypePrefixName + toyType.ToString(), defaultValue);
			ToyCount.Add(toyType, value);
		}

        for(int nFoodSlot = 0; nFoodSlot < SelectedFood.Length; nFoodSlot++)
        {
            // The slot index is appended to the key, giving "SelectedFood0" to "SelectedFood2". A
            // missing key yields FoodType.None.
            FoodType value = (FoodType)prefsImpl.GetInt32(SelectedFoodPrefixName + nFoodSlot.ToString(), (int)DefaultSelectedFoodValue);
            SelectedFood[nFoodSlot] = value;
        }

        for(int nToySlot = 0; nToySlot < SelectedToys.Length; nToySlot++)
        {
            int rawValue = prefsImpl.GetInt32(SelectedToyPrefixName + nToySlot.ToString(), DefaultSelectedToyValue);
            ToyType type = ToyType.None;
            // -1 means the slot was never saved, so slot 0 becomes Ball, slot 1 Frisbee and slot 2
            // Baloon. Any other stored number is cast straight to ToyType.
            if(rawValue == DefaultSelectedToyValue)
            {
                switch(nToySlot)
                {
				    case 0: type = FirstSlotToyType; break;
				    case 1: type = SecondSlotToyType; break;
				    case 2: type = ThirdSlotToyType; break;
				    default: type = (ToyType)rawValue; break;
                }
            }
            else
            {
                type = (ToyType)rawValue;
            }

            SelectedToys[nToySlot] = type;
        }

		// Like the other dictionaries, PotionCount is cleared first, so a second Load starts
		// from an empty dictionary.
		PotionCount.Clear();
		foreach (PotionType potionType in SingletonGameObjectManual<BalanceManager>.Instance.PotionTypes)
		{
			int value = prefsImpl.GetInt32(PotionTypePrefixName + potionType.ToString(), DefaultPotionTypeCount);
			PotionCount.Add(potionType, value);
		}

		IsAgePermanent = prefsImpl.GetBoolean(IsAgePermanentName, DefaultIsAgePermanent);
		IsPlayerChooseDog = prefsImpl.GetBoolean(IsPlayerChooseDogName, DefaultIsPlayerChooseDog);
		IsDogNannyActive = prefsImpl.GetBoolean(IsDogNannyActiveName, DefaultIsDogNannyActive);
		IsNewPlayer = prefsImpl.GetInt32(IsNewPlayerName, 0);
		isLevelChangedFlag = prefsImpl.GetBoolean("isLevelChangedFlag", false);
		// A missing value gives the default DateTime, so IsSleepRestoreAdsUsed starts false.
		LastSleepRestoreAdsTime = prefsImpl.GetDateTime("lastSleepRestoreAdsTime", new System.DateTime());

		// Runs after this class's own fields are read. IsThisNewPlayer depends on the AnimalLevel
		// this call loads, so it gives a meaningful answer only after Load.
		AnimalBehaviourSettings.Load(prefsImpl);
	}

	public void Save(PlayerPrefsImpl prefsImpl)
	{
		prefsImpl.SetString(UserKeyWordGameName, UserKeyWordGame);
		prefsImpl.SetString(UserKeyWordNightName, UserKeyWordNight);
		prefsImpl.SetString(UserKeyWordWCName, UserKeyWordWC);
		prefsImpl.SetString(UserKeyWordEatName, UserKeyWordEat);
		prefsImpl.SetString(UserKeyWordNameName, UserKeyWordName);
		prefsImpl.SetString(UserKeyWordWalkName, UserKeyWordWalk);
		prefsImpl.SetString(UserKeyWordBarkName, UserKeyWordBark);
		prefsImpl.SetString(UserKeyWordSitDownName, UserKeyWordSitDown);
		prefsImpl.SetString(UserKeyWordGivePawName, UserKeyWordGivePaw);
		prefsImpl.SetString(UserKeyWordSomersaultName, UserKeyWordSomersault);
		prefsImpl.SetString(UserKeyWordLieDownName, UserKeyWordLieDown);
		prefsImpl.SetString(UserKeyWordDance1Name, UserKeyWordDance1);
		prefsImpl.SetString(UserKeyWordDance2Name, UserKeyWordDance2);
		prefsImpl.SetString(UserKeyWordDance3Name, UserKeyWordDance3);
		prefsImpl.SetString(UserKeyWordDance4Name, UserKeyWordDance4);
		prefsImpl.SetString(UserKeyWordDance5Name, UserKeyWordDance5);
		prefsImpl.SetString(UserKeyWordDanceFullName, UserKeyWordDanceFull);
		prefsImpl.SetInt32(TamabonesCountName, TamabonesCount);
		prefsImpl.SetInt32(IsNewPlayerName, IsNewPlayer);
        prefsImpl.SetBoolean("isLevelChangedFlag", isLevelChangedFlag);
        prefsImpl.SetInt32("ShopWatchADS", ShopWatchADS);
        prefsImpl.SetDateTime("LastShopAdsTime", LastShopAdsTime);
        
        // Dictionary entries are written with the same prefix plus member-name keys that Load
        // reads. A type missing from a dictionary leaves its stored value untouched.
        foreach (KeyValuePair<AnimalDressType, bool> type in OwnClothes)
		{
			prefsImpl.SetBoolean(ClothTypePrefixName + type.Key.ToString(), type.Value);
		}

		foreach (KeyValuePair<FoodType, int> type in FoodCount)
		{
			prefsImpl.SetInt32(FoodTypePrefixName + type.Key.ToString(), type.Value);
		}

		foreach (KeyValuePair<ToyType, int> type in ToyCount)
		{
			prefsImpl.SetInt32(ToyTypePrefixName + type.Key.ToString(), type.Value);
		}

        for (int nFoodSlot = 0; nFoodSlot < SelectedFood.Length; nFoodSlot++)
        {
            FoodType selectedFood = SelectedFood[nFoodSlot];
            prefsImpl.SetInt32(SelectedFoodPrefixName + nFoodSlot.ToString(), (int)selectedFood);
        }

        // Each slot is written as its enum number. After a Save, Load swaps in a starting toy only
        // if that number equals -1.
        for (int nToySlot = 0; nToySlot < SelectedToys.Length; nToySlot++)
        {
            ToyType selectedToy = SelectedToys[nToySlot];
            prefsImpl.SetInt32(SelectedToyPrefixName + nToySlot.ToString(), (int)selectedToy);
        }

		foreach (KeyValuePair<PotionType, int> type in PotionCount)
		{
			prefsImpl.SetInt32(PotionTypePrefixName + type.Key.ToString(), type.Value);
		}
        
		prefsImpl.SetBoolean(IsAgePermanentName, IsAgePermanent);
		prefsImpl.SetBoolean(IsPlayerChooseDogName, IsPlayerChooseDog);
		prefsImpl.SetBoolean(IsDogNannyActiveName, IsDogNannyActive);
		prefsImpl.SetDateTime("lastSleepRestoreAdsTime", LastSleepRestoreAdsTime);

		AnimalBehaviourSettings.Save(prefsImpl);
	}

	/// <summary>
	/// Decides the status on the first call and keeps it afterwards. With IsNewPlayer 0 and
	/// AnimalLevel 0 it becomes 1 and returns true; with AnimalLevel 2 it becomes 2 and returns
	/// false. Later calls ignore the level, and the value survives restarts once Save runs.
	/// </summary>
	public bool IsThisNewPlayer()
	{
		if (IsNewPlayer == 0)
		{

			if (AnimalBehaviourSettings.AnimalLevel >= 1)
			{
				IsNewPlayer = 2;
			}
			else
			{
				IsNewPlayer = 1;
			}
		}

		return IsNewPlayer == 1;
	}

    /// <summary>
    /// On a new date it stamps now, refills ShopWatchADS to AdsShopCount and calls itself, which
    /// then takes the same-day branch. For example, 0 ads left yesterday means today the count
    /// becomes 3 and the result is true.
    /// </summary>
    public bool IsCanWatchShopAds()
    {
        DateTime currentTime = DateTime.Now;
        if (currentTime.Date == LastShopAdsTime.Date) // Тот же день
        {
            return ShopWatchADS > 0;
        }

        LastShopAdsTime = DateTime.Now;
        ShopWatchADS = AdsShopCount;
        return IsCanWatchShopAds();
    }

    /// <summary>
    /// Uses one shop ad and stamps now, so the remaining count belongs to today's date. It does not
    /// check the count itself; whether an ad is available is decided before calling.
    /// </summary>
    public void SpendShopAds()
    {
        ShopWatchADS--;
        LastShopAdsTime = DateTime.Now;
    }

	#endregion
}
