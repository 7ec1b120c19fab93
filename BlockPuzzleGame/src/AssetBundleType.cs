/*
 * Serializable asset bundle kinds: three age stages plus a room bundle.
 */
using System;

[Serializable]
public enum AssetBundleType
{
	AgeTeenager,
	AgeAdult,
	Room,
	AgeOld
}
