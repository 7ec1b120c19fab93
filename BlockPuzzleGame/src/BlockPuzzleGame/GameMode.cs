/*
 * Lists five block-puzzle modes, from classic at 0 to timer at 4.
 */
namespace BlockPuzzleGame
{
    public enum GameMode
    {
        classic,
        plus,
        bomb,
        hexa,
        timer
    }
}
