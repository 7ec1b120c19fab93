/// <summary>
/// Disease kinds, where None is 0 and Overeating is set to 3.
/// </summary>
public enum DiseaseType
{
	None,
	Overeating = 3
}
