
/// <summary>
/// Potion kinds where value 3 is skipped, so ChangeSkin is 4 and TransformCancel is 12.
/// </summary>
public enum PotionType
{
	None,
	HappinessHalf, 
	HappinessFull, 
	ChangeSkin = 4,
	HealDisease,
	TransformAgeUp,
	TransformAgeDown,
	TransformAgePermanentPuppy,
	TransformAgePermanentTeenager,
	TransformAgePermanentAdult,
	TransformAgePermanentOld,
	TransformCancel
}
