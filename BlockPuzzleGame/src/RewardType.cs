/*
 * Serializable reward kinds, from Bones at 0 through Toy at 5.
 */
using System;

[Serializable]
public enum RewardType
{
	Bones,
	Coin,
	Cloth,
	HumanEats,
	Potion,
	Toy
}
