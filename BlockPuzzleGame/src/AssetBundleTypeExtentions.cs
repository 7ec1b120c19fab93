/*
 * Maps an animal age to the asset bundle holding its content; any age other than Teenager, Adult
 * or Old throws.
 */
using System;

public static class AssetBundleTypeExtentions
{
	public static AssetBundleType ToBundleType(this AnimalAge _this)
	{
		switch (_this) 
		{
			case AnimalAge.Teenager:
				return AssetBundleType.AgeTeenager;

			case AnimalAge.Adult:
				return AssetBundleType.AgeAdult;

			case AnimalAge.Old:
				return AssetBundleType.AgeOld;

			default:
				throw new Exception ("Unsupported animal age '" + _this + '\'');
		}
	}
}
