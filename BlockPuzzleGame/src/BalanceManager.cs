/*
 * Holds the game's tuning data and turns it into granted items. It combines serialized balance
 * assets, hard-coded tables of levels, experience values and daily, quest and level rewards, and
 * enum lists built once in Init. The resource loaders build asset paths from an animal's age and
 * sex and pass them to ResourceManager.LoadAgeAsset. Rewards are picked from the tables by
 * GetLevelReward, GetWeekReward or GetQuestRewards, then ApplyReward or ApplyDailyReward write
 * bones, coins, clothes, food, potions and toys into MainManager's AnimalInfo and AccountInfo.
 * ShopBalance is created in Init, so the cloth and icon helpers that use it need Init to have run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ShopBalance and every enum-list property stay null until Init assigns them.
/// </summary>
public class BalanceManager : SingletonGameObjectManualLoader<BalanceManager>
{
	/// <summary>
	/// Balance assets come from serialized data. Each one except m_inappsItems is exposed unchanged
	/// through a read-only property below, while m_inappsItems only feeds the ShopItemsBalance
	/// built in Init.
	/// </summary>
	[SerializeField]
	private EducationBalance m_education;
	[SerializeField]
	private ShopInAppItemsBalance m_inappsItems;
	[SerializeField]
	private FoodItemInfoBalance m_foodBalance;
	[SerializeField]
	private ClothItemInfoBalance m_clothBalance;
	[SerializeField]
	private ToyItemInfoBalance m_toyBalance;
	[SerializeField]
	private SharesInfoBalance m_sharesContainer;
	[SerializeField]
	private RoomItemInfoBalance m_roomPropBalance;

	/// <summary>
	/// These prefixes are joined directly with enum names, so each keeps its trailing slash. The
	/// skin collection path is used whole, as a complete resource path.
	/// </summary>
	private readonly string AnimalIDPath = "Balance/Animals/";
	private readonly string AnimalPropsPath = "Balance/Props/";
	private readonly string CustomizeItemBalancePath = "Balance/Shop/SkinCollection";
	private readonly string AnimalSoundCollectionPath = "Animal/Sounds/";
	#region --Properties--
	public EducationBalance Education
	{
		get
		{
			return m_education;
		}
	}

	public FoodItemInfoBalance FoodBalance
	{
		get
		{
			return m_foodBalance;
		}
	}

	public ClothItemInfoBalance ClothBalance
	{
		get
		{
			return m_clothBalance;
		}
	}

	public ToyItemInfoBalance ToyBalance
	{
		get
		{
			return m_toyBalance;
		}
	}

	public SharesInfoBalance SharesBalance
	{
		get
		{
			return m_sharesContainer;
		}
	}

	public RoomItemInfoBalance RoomPropBalance
	{
		get
		{
			return m_roomPropBalance;
		}
	}

	public ShopItemsBalance ShopBalance
	{
		get;
		private set;
	}

	public KeyWordType[] KeyWordTypes
	{
		get;
		private set;
	}

	public AnimalDressType[] ClothTypes
	{
		get;
		private set;
	}

	public AnimalSkinType[] SkinTypes
	{
		get;
		private set;
	}

	public FoodType[] FoodTypes
	{
		get;
		private set;
	}

	public ToyType[] ToyTypes
	{
		get;
		private set;
	}

	public PotionType[] PotionTypes
	{
		get;
		private set;
	}

	public HappinessType[] HappinessTypes
	{
		get;
		private set;
	}

	/// <summary>
	/// This and the following getters return fixed numbers rather than serialized data, so changing
	/// any of them needs a code change.
	/// </summary>
	public int WordRecognizingPrice
	{
		get
		{
			return 1;
		}
	}

	public int ShowerDiseaseDays
	{
		get
		{
			return 3;
		}
	}

	public int UnwashWalkDiseaseTimes
	{
		get
		{
			return 5;
		}
	}

	public int StoreRateGivePawTries
	{
		get
		{
			return 5;
		}
	}

	public int StoreRateSomersoultTries
	{
		get
		{
			return 5;
		}
	}

	public int StoreRateLickTries
	{
		get
		{
			return 10;
		}
	}

	public int MinLevelForDisease
	{
		get
		{
			return 3;
		}
	}

	public int StartShowFacebookLevel
	{
		get
		{
			return 2;
		}
	}

	public int FacebookLoginReward
	{
		get
		{
			return 5;
		}
	}

	public int FacebookJoinCommunityReward
	{
		get
		{
			return 5;
		}
	}

	/// <summary>
	/// Follows the row count of Levels, which is 41 here (ids 0 to 40), so adding or removing a row
	/// changes it.
	/// </summary>
	public int MaxAnimalLevel
	{
		get
		{
			return Levels.Length;
		}
	}

	#endregion

	#region --METHODS--

	/// <summary>
	/// The path is the prefix followed by the age and sex names with no separator, e.g.
	/// AnimalAge.Puppy and AnimalSex.Male give "Balance/Animals/PuppyMale". The age is also handed
	/// to LoadAgeAsset on its own.
	/// </summary>
	public AnimalIdentifierConfig LoadAnimalIDConfig(AnimalAge age, AnimalSex sex)
	{
		AnimalIdentifierConfig result;
		string BalancePath = string.Format("{0}{1}{2}", AnimalIDPath, age.ToString(), sex.ToString());
		result = WelmeTix.SingletonManual<ResourceManager>.Instance.LoadAgeAsset<AnimalIdentifierConfig>(age, BalancePath);
		return result;
	}

	/// <summary>
	/// Loads through Unity's Resources.Load rather than ResourceManager, so age plays no part.
	/// Resources.Load returns null when no asset of that type is at the path, and the cast passes
	/// the null through.
	/// </summary>
	public SkinItemCollection LoadCustomizeItemsBalance()
	{
		SkinItemCollection result;
		result = (SkinItemCollection)Resources.Load(CustomizeItemBalancePath, typeof(SkinItemCollection));
		return result;
	}

	/// <summary>
	/// Uses the same joined age-and-sex scheme as LoadAnimalIDConfig under the sounds prefix, e.g.
	/// "Animal/Sounds/PuppyMale".
	/// </summary>
	public AnimalSoundCollection LoadAnimalSoundCollection(AnimalAge age, AnimalSex sex)
	{
		string BalancePath = string.Format("{0}{1}{2}", AnimalSoundCollectionPath, age.ToString(), sex.ToString());
		return WelmeTix.SingletonManual<ResourceManager>.Instance.LoadAgeAsset<AnimalSoundCollection>(age, BalancePath);
	}

	/// <summary>
	/// Unlike the other loaders, this one separates the segments with slashes, e.g. Puppy and Male
	/// give "Balance/Props/Puppy/Male/" followed by the prop type name. T selects which
	/// AnimalPropInfo subtype LoadAgeAsset returns.
	/// </summary>
	public T LoadAnimalPropInfo<T>(AnimalPropType propType, AnimalAge age, AnimalSex sex) where T : AnimalPropInfo
	{
		string BalancePath = string.Format("{0}{1}/{2}/{3}", AnimalPropsPath, age.ToString(), sex.ToString(), propType.ToString());
		return WelmeTix.SingletonManual<ResourceManager>.Instance.LoadAgeAsset<T>(age, BalancePath);
	}

	/// <summary>
	/// Runs the base initialisation first, then builds ShopBalance and the enum lists that the
	/// random pickers and reward code read.
	/// </summary>
	protected override void Init()
	{
		base.Init();
		ShopBalance = new ShopItemsBalance(m_inappsItems);



		// KeyWordTypes holds every value except None. The array is one slot shorter than the enum,
		// so None must occur exactly once for the counter to fill it exactly.
		KeyWordType[] allKeyWordTypes = (KeyWordType[])System.Enum.GetValues(typeof(KeyWordType));
		KeyWordTypes = new KeyWordType[allKeyWordTypes.Length - 1];
		int counter = 0;
		foreach (KeyWordType type in allKeyWordTypes)
		{
			if (type == KeyWordType.None)
			{
				continue;
			}
			KeyWordTypes[counter++] = type;
		}

		// Cloth types skip the zero value and any value whose name
		// BalanceSkipAttributeUtils.IsEnumHasAttribute reports. A List is used so the number of
		// skipped values need not be known beforehand.
		var clothesType = typeof(AnimalDressType);
		var allClothTypes = (AnimalDressType[])System.Enum.GetValues(clothesType);
		var clothTypesList = new List<AnimalDressType>(allClothTypes.Length);

		foreach (var type in allClothTypes)
		{
			if (type == 0) {
				continue;
			}
			if (BalanceSkipAttributeUtils.IsEnumHasAttribute(clothesType, type.ToString())) {
				continue;
			}
			clothTypesList.Add(type);
		}
		ClothTypes = clothTypesList.ToArray();

		// Skin types are copied in Enum.GetValues order with no filtering, the zero value
		// included.
		var allSkinTypes = (AnimalSkinType[])System.Enum.GetValues(typeof(AnimalSkinType));
		SkinTypes = new AnimalSkinType[allSkinTypes.Length];
		{
			int index = 0;
			foreach (AnimalSkinType type in allSkinTypes)
			{
				SkinTypes[index++] = type;
			}
		}

		// Food types use the same zero and attribute filter as cloth types. FoodTypes is the pool
		// GetRandomEat draws from.
		var foodsType = typeof(FoodType);
		var allFoodTypes = (FoodType[])System.Enum.GetValues(foodsType);
		var foodTypesList = new List<FoodType>(allFoodTypes.Length);

		foreach (var type in allFoodTypes)
		{
			if ((int)type == 0) {
				continue;
			}
			if (BalanceSkipAttributeUtils.IsEnumHasAttribute(foodsType, type.ToString())) {
				continue;
			}
			foodTypesList.Add(type);
		}
		FoodTypes = foodTypesList.ToArray();

		// Toy types drop zero and attribute-marked values into a fixed array one shorter than the
		// enum. Any slots the loop does not reach keep the value 0, and GetRandomToy draws from
		// this array.
		var toyType = typeof(ToyType);
		var allToyTypes = (ToyType[])System.Enum.GetValues(toyType);
		ToyTypes = new ToyType[allToyTypes.Length - 1];
		{
			int index = 0;
			foreach (ToyType type in allToyTypes)
			{
				if (type == 0)
				{
					continue;
				}
				if (BalanceSkipAttributeUtils.IsEnumHasAttribute(toyType, type.ToString())) {
					continue;
				}
				ToyTypes[index++] = type;
			}
		}

		// Potion types drop only the zero value, and the array size expects exactly one
		// zero-valued member.
		var allPotionTypes = (PotionType[])System.Enum.GetValues(typeof(PotionType));
		PotionTypes = new PotionType[allPotionTypes.Length - 1];
		{
			int index = 0;
			foreach (PotionType type in allPotionTypes)
			{
				if (type == 0)
				{
					continue;
				}
				PotionTypes[index++] = type;
			}
		}

		// Happiness types are copied in full, like skin types.
		var allHappinessTypes = (HappinessType[])System.Enum.GetValues(typeof(HappinessType));
		HappinessTypes = new HappinessType[allHappinessTypes.Length];
		{
			int index = 0;
			foreach (HappinessType type in allHappinessTypes)
			{
				HappinessTypes[index++] = type;
			}
		}
	}

	/// <summary>
	/// Clears the education, in-app, food, toy and room-prop references. The cloth and shares
	/// references keep their values.
	/// </summary>
	protected void Reset()
	{
		m_education = null;
		m_inappsItems = null;
		m_foodBalance = null;
		m_toyBalance = null;
		m_roomPropBalance = null;
	}

	#endregion

	#region --LEVELING--

	/// <summary>
	/// One AnimalLevel per id from 0 to 40, in id order. The group comments split the rows at ids
	/// 10, 20, 30 and 31, and the first three of those match the age thresholds in the experience
	/// settings below.
	/// </summary>
	private AnimalLevel[] Levels =
	{
		// Puppy (Male)
		new AnimalLevel(0, 50),
		new AnimalLevel(1, 40),
		new AnimalLevel(2, 75),
		new AnimalLevel(3, 90),
		new AnimalLevel(4, 105),
		new AnimalLevel(5, 225),
		new AnimalLevel(6, 300),
		new AnimalLevel(7, 300),
		new AnimalLevel(8, 300),
		new AnimalLevel(9, 300),

		// Teenager (Male)
		new AnimalLevel(10, 150),
		new AnimalLevel(11, 150),
		new AnimalLevel(12, 150),
		new AnimalLevel(13, 150),
		new AnimalLevel(14, 150),
		new AnimalLevel(15, 150),
		new AnimalLevel(16, 150),
		new AnimalLevel(17, 150),
		new AnimalLevel(18, 150),
		new AnimalLevel(19, 150),


		// Adult (Male)
		new AnimalLevel(20, 375),
		new AnimalLevel(21, 375),
		new AnimalLevel(22, 375),
		new AnimalLevel(23, 375),
		new AnimalLevel(24, 375),
		new AnimalLevel(25, 375),
		new AnimalLevel(26, 450),
		new AnimalLevel(27, 450),
		new AnimalLevel(28, 450),
		new AnimalLevel(29, 450),

		// Old (Male)
		new AnimalLevel(30, 475),

		// Adult (Female)
		new AnimalLevel(31, 375),
		new AnimalLevel(32, 375),
		new AnimalLevel(33, 375),
		new AnimalLevel(34, 375),
		new AnimalLevel(35, 375),
		new AnimalLevel(36, 450),
		new AnimalLevel(37, 450),
		new AnimalLevel(38, 450),
		new AnimalLevel(39, 450),

		// Old
		new AnimalLevel(40, 475)
	};


	#endregion

	#region --EXPERIENCE VALUES--

	/// <summary>
	/// Read by GetExperienceValue. A type that has no entry here yields 0.
	/// </summary>
	private ExperienceValue[] ExperienceValues =
	{
		new ExperienceValue(ExperienceType.Action, 10),
		new ExperienceValue(ExperienceType.Bones, 1)
	};

	/// <summary>
	/// Level ids at which the age stage changes. They line up with the group boundaries in Levels.
	/// </summary>
	[Header("Experience Settings")]
	public int PuppyToTeenagerLevel = 10;
	public int TeenagerToAdultLevel = 20;
	public int AdultToOldLevel = 30;

	#endregion

	#region --DAILY REWARDS--

	public int DailyRestoreCoins = 15;

	/// <summary>
	/// Entries are indexed by their array position, not by the day id they carry. GetWeekReward
	/// takes only the first Reward of each entry. With 15 entries, a week range that reaches past
	/// index 14 throws IndexOutOfRangeException.
	/// </summary>
	private LevelReward[] DailyRewards = new LevelReward[]
	{
		// Week1
		new LevelReward(1, new List<Reward> {
			new Reward(RewardType.Coin, 2)
		}, AnimalSex.Unisex
		),
		new LevelReward(2, new List<Reward> {
			new Reward(RewardType.Coin, 5)
		}, AnimalSex.Unisex),
		new LevelReward(3, new List<Reward> {
			new Reward(RewardType.Coin, 7)
		}, AnimalSex.Unisex),
		new LevelReward(4, new List<Reward> {
			new Reward(RewardType.Potion, 1, 1)
		}, AnimalSex.Unisex),
		new LevelReward(5, new List<Reward> {
			new Reward(RewardType.Potion, 2, 1)
		}, AnimalSex.Unisex),
		new LevelReward(6, new List<Reward> {
			new Reward(RewardType.Coin, 2)
		}, AnimalSex.Unisex),
		new LevelReward(7, new List<Reward> {
			new Reward(RewardType.Coin, 5)
		}, AnimalSex.Unisex),



		// Week2
		new LevelReward(8, new List<Reward> {
			new Reward(RewardType.HumanEats, 22, 5)
		}, AnimalSex.Unisex),
		new LevelReward(9, new List<Reward> {
			new Reward(RewardType.Coin, 10)
		}, AnimalSex.Unisex),
		new LevelReward(10, new List<Reward> {
			new Reward(RewardType.Potion, 2, 1)
		}, AnimalSex.Unisex),
		new LevelReward(11, new List<Reward> {
			new Reward(RewardType.Coin, 2)
		}, AnimalSex.Unisex),
		new LevelReward(12, new List<Reward> {
			new Reward(RewardType.HumanEats, 1, 2)
		}, AnimalSex.Unisex),
		new LevelReward(13, new List<Reward> {
			new Reward(RewardType.Coin, 7)
		}, AnimalSex.Unisex),
		new LevelReward(14, new List<Reward> {
			new Reward(RewardType.Potion, 1, 1)
		}, AnimalSex.Unisex),
		new LevelReward(15, new List<Reward> {
			new Reward(RewardType.Potion, 12, 1)
		}, AnimalSex.Unisex),



	};


	#endregion

	#region --HAPPINESS--

	[Header("Happiness Settings")]
	public float HumanFoodValue = 0.5f;
	public float HappinesPlayRestoreTime = 4;
	public float HappinesToiletRestoreTime = 4;
	public float HappinesFeedRestoreTime = 4;
	public float HappinesSleepRestoreTime = 4;

	public float ActionSleepConsume = 0.05f;


	#endregion


	#region --QUEST--

	/// <summary>
	/// Quest rewards keyed by LevelId 1 to 15 and looked up by GetQuestRewards. Every entry applies
	/// to both sexes.
	/// </summary>
	private LevelReward[] QuestRewards = new LevelReward[]
	{
		new LevelReward(1, new List<Reward>()
		{
			new Reward(RewardType.Coin, 3),
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats, 11,1),
		}, AnimalSex.Unisex),
		new LevelReward(2, new List<Reward>()
		{
			new Reward(RewardType.Potion, 1, 1),
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats, 15,1),
		}, AnimalSex.Unisex),
		new LevelReward(3, new List<Reward>()
		{
			new Reward(RewardType.Coin, 3),
			new Reward(RewardType.Potion, 1,1),
			new Reward(RewardType.HumanEats, 7,1),
		}, AnimalSex.Unisex),
		new LevelReward(4, new List<Reward>()
		{
			new Reward(RewardType.Coin, 3),
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats, 3,1),
		}, AnimalSex.Unisex),
		new LevelReward(5, new List<Reward>()
		{
			new Reward(RewardType.Potion, 5, 1),
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats, 9,1),
		}, AnimalSex.Unisex),
		new LevelReward(6, new List<Reward>()
		{
			new Reward(RewardType.Coin, 3),
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats, 8,1),
		}, AnimalSex.Unisex),
		new LevelReward(7, new List<Reward>()
		{
			new Reward(RewardType.Potion, 1, 1),
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats, 4,1),
		}, AnimalSex.Unisex),
		new LevelReward(8, new List<Reward>()
		{
			new Reward(RewardType.Coin, 3),
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats, 11,1),
		}, AnimalSex.Unisex),
		new LevelReward(9, new List<Reward>()
		{
			new Reward(RewardType.Coin, 3),
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats, 1,1),
		}, AnimalSex.Unisex),
		new LevelReward(10, new List<Reward>()
		{
			new Reward(RewardType.Potion, 5, 1),
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats, 22,1),
		}, AnimalSex.Unisex),
		new LevelReward(11, new List<Reward>()
		{
			new Reward(RewardType.Potion, 1, 1),
			new Reward(RewardType.Toy, 4,1),
			new Reward(RewardType.Coin, 3),
		}, AnimalSex.Unisex),
		new LevelReward(12, new List<Reward>()
		{
			new Reward(RewardType.Coin, 3),
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.Toy, 2,1),
		}, AnimalSex.Unisex),
		new LevelReward(13, new List<Reward>()
		{
			new Reward(RewardType.Potion, 5, 1),
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats, 22,1),
		}, AnimalSex.Unisex),
		new LevelReward(14, new List<Reward>()
		{
			new Reward(RewardType.Coin, 3),
			new Reward(RewardType.Toy, 4,1),
			new Reward(RewardType.HumanEats, 10,1),
		}, AnimalSex.Unisex),
		new LevelReward(15, new List<Reward>()
		{
			new Reward(RewardType.Potion, 4, 1),
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats, 15,1),
		}, AnimalSex.Unisex),

	};
	#endregion

	#region --REWARDS--

	[Header("Reward Settings")]
	private float RewardClothProbobility = 0.1f;
	private float RewardEatProbobility = 0.4f;
	private float RewardCoinProbobility = 0.1f;

	/// <summary>
	/// Levels 1, 10 and 20 have separate Male and Female entries, every other level has one Unisex
	/// entry, and level 0 has an empty list. Because no level has both a sexed and a Unisex entry,
	/// the first-match lookup in GetLevelReward cannot pick the wrong one. The Cloth indexes listed
	/// here are replaced by random draws at runtime.
	/// </summary>
	private LevelReward[] LevelRewards = new LevelReward[]
	{
		new LevelReward(0, new List<Reward>(), AnimalSex.Unisex),
		new LevelReward(1, new List<Reward>()
		{
			new Reward(RewardType.Bones, 10),
			new Reward(RewardType.Coin, 10),
			new Reward(RewardType.Cloth,1, 1),
		}, AnimalSex.Male),
		new LevelReward(1, new List<Reward>()
		{
			new Reward(RewardType.Bones, 10),
			new Reward(RewardType.Coin, 10),
			new Reward(RewardType.Cloth,501, 1),
		}, AnimalSex.Female),
		new LevelReward(2, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.Potion, 5,1),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(3, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.Potion, 1,1),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(4, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.Potion, 5,1),
		}, AnimalSex.Unisex),
		new LevelReward(5, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.Coin, 10),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,2, 1),
		}, AnimalSex.Unisex),
		new LevelReward(6, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(7, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(8, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(9, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(10, new List<Reward>()
		{
			new Reward(RewardType.Bones, 10),
			new Reward(RewardType.Coin, 10),
			new Reward(RewardType.Cloth,100, 1),
		}, AnimalSex.Male),
		new LevelReward(10, new List<Reward>()
		{
			new Reward(RewardType.Bones, 10),
			new Reward(RewardType.Coin, 10),
			new Reward(RewardType.Cloth,600, 1),
		}, AnimalSex.Female),
		new LevelReward(11, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(12, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,5, 1),
		}, AnimalSex.Unisex),
		new LevelReward(13, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(14, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.Potion,5, 1),
		}, AnimalSex.Unisex),
		new LevelReward(15, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.Coin, 10),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,2, 1),
		}, AnimalSex.Unisex),
		new LevelReward(16, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(17, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(18, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(19, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(20, new List<Reward>()
		{
			new Reward(RewardType.Bones, 10),
			new Reward(RewardType.Coin, 10),
			new Reward(RewardType.Cloth,200, 1),
		}, AnimalSex.Male),
		new LevelReward(20, new List<Reward>()
		{
			new Reward(RewardType.Bones, 10),
			new Reward(RewardType.Coin, 10),
			new Reward(RewardType.Cloth,700, 1),
		}, AnimalSex.Female),
		new LevelReward(21, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(22, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,5, 1),
		}, AnimalSex.Unisex),
		new LevelReward(23, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(24, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.Potion,5, 1),
		}, AnimalSex.Unisex),
		new LevelReward(25, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.Coin, 10),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,2, 1),
		}, AnimalSex.Unisex),
		new LevelReward(26, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(27, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(28, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(29, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(30, new List<Reward>()
		{
			new Reward(RewardType.Bones, 20),
			new Reward(RewardType.Coin, 10),
			new Reward(RewardType.Potion,2, 1),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(31, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(32, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,5, 1),
		}, AnimalSex.Unisex),
		new LevelReward(33, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(34, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.Potion,5, 1),
		}, AnimalSex.Unisex),
		new LevelReward(35, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.Coin, 10),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,2, 1),
		}, AnimalSex.Unisex),
		new LevelReward(36, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
			new Reward(RewardType.Potion,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(37, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(38, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(39, new List<Reward>()
		{
			new Reward(RewardType.Bones, 5),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
		new LevelReward(40, new List<Reward>()
		{
			new Reward(RewardType.Bones, 20),
			new Reward(RewardType.Coin, 10),
			new Reward(RewardType.Potion,2, 1),
			new Reward(RewardType.HumanEats,1, 1),
		}, AnimalSex.Unisex),
	};

	/// <summary>
	/// Returns the live array, not a copy, so a caller's changes to it are seen here.
	/// </summary>
	public AnimalLevel[] GetLevelSettings()
	{
		return Levels;
	}

	/// <summary>
	/// Linear search that returns the first matching type. For example, ExperienceType.Bones gives
	/// 1, and a type with no entry gives 0.
	/// </summary>
	public int GetExperienceValue(ExperienceType experienceType)
	{
		for (int i = 0; i < ExperienceValues.Length; i++)
		{
			var value = ExperienceValues[i];
			if (value.Type == experienceType)
			{
				return value.Value;
			}
		}
		return 0;
	}

	/// <summary>
	/// Looks up the level's reward entry for the current animal, swaps each Cloth reward for a
	/// random unowned cloth, and returns the rewards without granting them.
	/// </summary>
	public Reward[] GetLevelReward(int level)
	{
		// Takes the first entry for the level whose RewardFor is the animal's sex or Unisex. For
		// example, level 10 for a female animal passes over the Male entry and matches the Female
		// one. Level 41 matches nothing, so the method returns null.
		var levelReward = LevelRewards.Where(reward => reward.LevelId == level &&
											(reward.RewardFor == WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalSex ||
											reward.RewardFor == AnimalSex.Unisex)).FirstOrDefault();
		if (levelReward != null)
		{

			// Cloth rewards are drawn again on every call. The replacement Reward is written back
			// into the table's own list, so the stored entry keeps the most recently drawn id.
			for (int i = 0; i < levelReward.Rewards.Count; i++)
			{
				var item = levelReward.Rewards[i];
				if (item.RewardType == RewardType.Cloth)
				{
					var clothId = GetRandomCloth();

					if (clothId > 0)
					{
						levelReward.Rewards[i] = new Reward(RewardType.Cloth, clothId, 1);

						// Only at level 1, for a male animal whose T_21 tutorial flag is still
						// unset, a random female puppy cloth is also marked as owned. That cloth
						// does not appear in the returned rewards.
						if (level == 1 && WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalSex == AnimalSex.Male && 
						    !WelmeTix.SingletonManual<Profile>.Instance.TutorialSettings[TutorialStateType.T_21])
						{
							int girlDress = GetRandomCloth(AnimalSex.Female, AnimalAge.Puppy);
							WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo[(AnimalDressType)girlDress] = true;
						}

					}
					else
					{
						// When GetRandomCloth finds no unowned cloth and returns -1, the reward is
						// removed from the stored list itself. Later calls for this level
						// therefore no longer offer it.
						levelReward.Rewards.Remove(item);
					}
				}
			}

			// ToArray creates a new array, but the Reward objects in it are the same ones held in
			// the table.
			return levelReward.Rewards.ToArray();
		}
		return null;
	}

	#endregion
	public Reward[] LastApplyRewards
	{
		get
		{
		
			// Each time the level-changed flag is set, reading this getter also applies the
			// rewards, and when no rewards are cached the current level's rewards are looked up
			// without being applied. A read can therefore grant items, and ApplyReward writes the
			// cache through the setter.
			if (WelmeTix.SingletonManual<Profile>.Instance.AnimalInfoSettings.isLevelChangedFlag)
			{
				Reward[] rewards = GetLevelReward(WelmeTix.Singleton<ExperienceManager>.Instance.AnimalLevel);
				ApplyReward(rewards);
				// Clearing the flag after ApplyReward means the next read returns the array that
				// ApplyReward cached. The rewards are therefore granted once each time the flag is
				// set.
				WelmeTix.SingletonManual<Profile>.Instance.AnimalInfoSettings.isLevelChangedFlag = false;
				return rewards;
			}
			// Stays null when the current level has no reward entry, so every later read repeats
			// the lookup.
			if (_lastApplyRewards == null)
			{
				_lastApplyRewards = GetLevelReward(WelmeTix.Singleton<ExperienceManager>.Instance.AnimalLevel);
			}
			return _lastApplyRewards;
		}
		set
		{
			_lastApplyRewards = value;
		}
	}

	private Reward[] _lastApplyRewards;
	/// <summary>
	/// Stores the array through the LastApplyRewards setter before granting anything, then adds
	/// each reward to MainManager's state. Reward types that have no case below are ignored.
	/// </summary>
	public void ApplyReward(Reward[] rewards, CoinSourceType rewardType = CoinSourceType.LevelReward)
	{
		LastApplyRewards = rewards;
		for (int i = 0; i < rewards.Length; i++)
		{
			switch (rewards[i].RewardType)
			{
				case RewardType.Bones:
					WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.BonesCount += rewards[i].Count;
					break;
				case RewardType.Coin:
					// Coins go through AccountInfo.AddCoins tagged with the caller's source type,
					// which defaults to LevelReward.
					WelmeTix.SingletonManual<MainManager>.Instance.AccountInfo.AddCoins(rewards[i].Count, rewardType, false);
					break;
				case RewardType.Cloth:
					// Marks the dress whose id is Index as owned. Count plays no part for clothes.
					WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo[(AnimalDressType)rewards[i].Index] = true;
					break;
				case RewardType.HumanEats:
					// Food rewards ignore Index. Integer Random.Range excludes its upper bound, so
					// the draw is 1 to 22. A 2 becomes 3 and a 21 becomes 22, so 2 and 21 are
					// never granted while 3 and 22 are twice as likely.
					int eatNumber = UnityEngine.Random.Range(1, 23);
					if (eatNumber == 2 || eatNumber == 21)
					{
						eatNumber++;
					}
					WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo[(FoodType)eatNumber] += rewards[i].Count;
					break;
				case RewardType.Potion:
					// Potions and toys add Count to the stock of the type whose id is Index.
					WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo[(PotionType)rewards[i].Index] += rewards[i].Count;
					break;
				case RewardType.Toy:
					WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo[(ToyType)rewards[i].Index] += rewards[i].Count;
					break;
			}
		}
	}


	/// <summary>
	/// Grants a single reward like ApplyReward, but food uses Index here instead of a random draw.
	/// The LastApplyRewards cache is left untouched.
	/// </summary>
	public void ApplyDailyReward(Reward rewards, CoinSourceType rewardType = CoinSourceType.DailyReward )
	{
			switch (rewards.RewardType) 
			{
				case RewardType.Bones:
					WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.BonesCount += rewards.Count;
					break;
				case RewardType.Coin:
					WelmeTix.SingletonManual<MainManager>.Instance.AccountInfo.AddCoins (rewards.Count, rewardType, false);
					break;
				case RewardType.Cloth:
					WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo [(AnimalDressType)rewards.Index] = true;
					break;
				case RewardType.HumanEats:
					WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo [(FoodType)rewards.Index] += rewards.Count;
					break;
				case RewardType.Potion:
					WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo [(PotionType)rewards.Index] += rewards.Count;
					break;
				case RewardType.Toy:
					WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo [(ToyType)rewards.Index] += rewards.Count;
					break;
			}
		
	}

	/// <summary>
	/// Applies the elements in array order, each with the same coin source type.
	/// </summary>
	public void ApplyDailyReward(Reward[] rewards, CoinSourceType rewardType = CoinSourceType.DailyReward)
	{
		foreach(Reward t in rewards)
		{
			ApplyDailyReward(t, rewardType);
		}
	}

	/// <summary>
	/// Collects the toys whose unlock level is 0 or no higher than the animal's current level, then
	/// returns one of them at random.
	/// </summary>
	public int GetRandomToy()
	{
		List<ToyType> toys = new List<ToyType>();

		foreach (ToyType toy in SingletonGameObjectManual<BalanceManager>.Instance.ToyTypes)
		{

			int level = SingletonGameObjectManual<BalanceManager>.Instance.ToyBalance.GetUnlockLevel(toy);
			if (level == 0 || level <= WelmeTix.Singleton<ExperienceManager>.Instance.AnimalLevel)
			{
				toys.Add(toy);
			}
		}
		// If no toy qualifies, Random.Range(0, 0) returns 0 and indexing the empty list throws. A
		// drawn None is returned as 1 rather than as its own value.
		ToyType randomToy = toys[UnityEngine.Random.Range(0, toys.Count)];
		if (randomToy == ToyType.None)
		{
			return 1;
		}
		return (int)randomToy;
	}

	/// <summary>
	/// Uses the same unlock filter as GetRandomToy, applied to FoodTypes, which Init built without
	/// the zero value. If the pool is empty, indexing throws the same way.
	/// </summary>
	public int GetRandomEat()
	{
		List<FoodType> eats = new List<FoodType>();

		foreach (FoodType eat in SingletonGameObjectManual<BalanceManager>.Instance.FoodTypes)
		{

			int level = SingletonGameObjectManual<BalanceManager>.Instance.FoodBalance.GetUnlockLevel(eat);
			if (level == 0 || level <= WelmeTix.Singleton<ExperienceManager>.Instance.AnimalLevel)
			{
				eats.Add(eat);
			}
		}
		FoodType randomEat = eats[UnityEngine.Random.Range(0, eats.Count)];
		return (int)randomEat;
	}

	/// <summary>
	/// Draws for the current animal's own sex and age.
	/// </summary>
	private int GetRandomCloth()
	{
		AnimalSex animalSex = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalSex;
		AnimalAge animalAge = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge;

		return GetRandomCloth(animalSex, animalAge);
	}

	/// <summary>
	/// Reloads the shop clothes for the given age and sex. It keeps clothes that are not special,
	/// whose dress type is compatible with the sex, has exactly that age and is not yet owned. When
	/// all such clothes are owned it returns -1, which GetLevelReward treats as no cloth.
	/// </summary>
	private int GetRandomCloth(AnimalSex animalSex, AnimalAge animalAge)
	{
		ShopBalance.LoadClothes(animalAge, animalSex);

		ClothShopItemInfo[] clothes = ShopBalance.Clothes.Where(cloth => !cloth.IsSpecial &&
															  cloth.DressType.GetAnimalSex().IsCompatible(animalSex) &&
															  cloth.DressType.GetAnimalAge() == animalAge &&
															  !WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo[cloth.DressType]).ToArray();
		if (clothes == null || clothes.Length == 0)
		{
			return -1;
		}

		int randomClothIndex = UnityEngine.Random.Range(0, clothes.Length);

		return (int)clothes[randomClothIndex].DressType;
	}

	/// <summary>
	/// Reads today's reward before SetDayComplete, so the reward granted is the one for the day
	/// being completed.
	/// </summary>
	public void GetApplyDailyReward()
	{
		ApplyDailyReward(GetDailyReward(), CoinSourceType.DailyReward);
		WelmeTix.SingletonManual<Profile>.Instance.DailyRewardSettings.SetDayComplete();
	}

	/// <summary>
	/// Getting todays daily reward
	/// </summary>
	/// <returns></returns>
	private Reward GetDailyReward()
	{
		// DayNum indexes the MaxDay-long array from GetWeekReward. It must fall on a slot the week
		// range filled, because the other slots are null.
		Reward[] dailyRewards = GetWeekReward();
		DailyRewardSettings dailyRewardSettings = WelmeTix.SingletonManual<Profile>.Instance.DailyRewardSettings;
		return dailyRewards[dailyRewardSettings.DayNum];
	}

	/// <summary>
	/// Builds MaxDay slots from the DailyRewards indices starting at GetPrevWeekIndexUp() and
	/// stopping before GetWeekIndexUp(), shifted so the first one lands in slot 0. For example, 7
	/// and 14 copy DailyRewards[7] to [13] (day ids 8 to 14) into slots 0 to 6.
	/// </summary>
	public Reward[] GetWeekReward()
	{
		Reward[] daylyRewards = new Reward[WelmeTix.SingletonManual<Profile>.Instance.DailyRewardSettings.MaxDay];
		int prevWeeks = WelmeTix.SingletonManual<Profile>.Instance.DailyRewardSettings.GetPrevWeekIndexUp();
		for (int i = prevWeeks; i < WelmeTix.SingletonManual<Profile>.Instance.DailyRewardSettings.GetWeekIndexUp(); i++)
		{
			// Only the first Reward of each daily entry goes into the week. GetWeekIndexUp is
			// called again on every loop test.
			daylyRewards[i - prevWeeks] = DailyRewards[i].Rewards[0];
		}
		return daylyRewards;
	}

	/// <summary>
	/// Sets Icon from the shop info for food, potion and toy rewards, looked up by Index. Bones,
	/// coin and cloth rewards keep whatever icon they already have.
	/// </summary>
	public void SetIconToReward(Reward reward)
	{
		switch (reward.RewardType)
		{
			case RewardType.HumanEats:
				FoodShopItemInfo foodInfo = ShopBalance.LoadFoodShopInfo((FoodType)reward.Index);
				reward.Icon = foodInfo.Icon;

				break;
			case RewardType.Potion:
				PotionShopItemInfo potionInfo = ShopBalance.LoadPotionShopInfo((PotionType)reward.Index);
				reward.Icon = potionInfo.Icon;
				break;
			case RewardType.Toy:
				ToyShopItemInfo toyInfo = ShopBalance.LoadToyShopInfo((ToyType)reward.Index);
				reward.Icon = toyInfo.Icon;
				break;
		}
	}

	#region QUEST
	/// <summary>
	/// Returns a new array copied from the first entry with a matching LevelId. When nothing
	/// matches it returns an empty array, not null, unlike GetLevelReward.
	/// </summary>
	public Reward[] GetQuestRewards(int index)
	{
		foreach (LevelReward t in QuestRewards)
		{
			if (t.LevelId == index)
			{
				return t.Rewards.ToArray();
			}
		}
		return new Reward[0];
	}
	#endregion
}
