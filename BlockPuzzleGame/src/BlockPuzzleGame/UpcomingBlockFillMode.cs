/*
 * Chooses when new upcoming blocks are added: once all are empty, or after any use.
 */
namespace BlockPuzzleGame
{
    public enum UpcomingBlockFillMode
    {
        AddNewOnAllEmpty,
        AddNewOnAnyUse
    }
}
