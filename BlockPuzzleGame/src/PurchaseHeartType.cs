/*
 * Serializable purchase heart tiers: Red 0, Silver 1 and Gold 2.
 */
using System;

[Serializable]
public enum PurchaseHeartType
{
	Red,
	Silver,
	Gold
}
