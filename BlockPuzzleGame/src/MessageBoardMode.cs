/// <summary>
/// Message board layouts with either one or two buttons.
/// </summary>
public enum MessageBoardMode
{
	OneButton,
	TwoButton
}
