/// <summary>
/// Keyword kinds for commands and dances, with None last at 17.
/// </summary>
public enum KeyWordType
{
	Game,
	Night,
	WC,
	Eat,
	Name,
	Games,
	Bark,
	SitDown,
	GivePaw,
	Somersault,
	LieDown,
	Dance1,
	Dance2,
	Dance3,
	Dance4,
	Dance5,
	DanceFull,
	None
}
