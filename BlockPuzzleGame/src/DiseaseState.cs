/// <summary>
/// Disease states: Normal 0, Healed 1 and Overeating 2.
/// </summary>
public enum DiseaseState
{
	Normal = 0,
	Healed,
	Overeating
}
