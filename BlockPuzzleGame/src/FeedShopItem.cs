/*
 * Shop slot for feeding that shows no price text.
 */
#pragma warning disable 067

using UnityEngine;
using UnityEngine.UI;

public class FeedShopItem : ShopItem
{
    public override string PriceText
    {
        get
        {
            return string.Empty;
        }
    }
}
