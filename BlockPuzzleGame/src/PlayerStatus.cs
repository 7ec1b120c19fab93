/// <summary>
/// Payment status with explicit values: non_payer 0, payed_once 1, payer 2.
/// </summary>
public enum PlayerStatus
{
	payer = 2,
	payed_once = 1,
	non_payer = 0
}
