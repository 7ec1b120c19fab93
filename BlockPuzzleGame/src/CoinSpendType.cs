/*
 * Serializable ways coins get spent, from BuyCloth at 0 to BuyToy.
 */
using System;

[Serializable]
public enum CoinSpendType
{
	BuyCloth,
	BuyFood,
	BuyPotion,
	BuyBones,
	BuyExtra,
	BuyPotionInSleepPanel,
	BuyRoomProp,
	PrisonPay,
	RestoreDailyReward,
	BuyToy
}
