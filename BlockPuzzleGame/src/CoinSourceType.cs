
/// <summary>
/// Sources that grant coins, from Debug at 0 through SpecialOffer at 11.
/// </summary>
public enum CoinSourceType
{
	Debug,
	MapReward,
	LevelReward,
	FacebookJoinCommunityReward,
	FacebookLoginReward,
	PurchaseCoins,
	MinigamesWin,
	ShareAction,
	DailyReward,
	ShopAds,
	DailyQuest,
	SpecialOffer
}
