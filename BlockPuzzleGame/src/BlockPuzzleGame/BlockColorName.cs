/*
 * Seven named block colors, RED through BROWN, valued 0 to 6.
 */
namespace BlockPuzzleGame
{

    public enum BlockColorName
    {
        RED,
        GREEN,
        BLUE,
        PURPLE,
        YELLOW,
        ORANGE,
        BROWN
    }
}
