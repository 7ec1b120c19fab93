/*
 * The values are written as ints, so reordering the members changes their wire numbers.
 */
namespace GalveDor
{
    public enum ServerType
    {
        Unknown,
        MasterServer,
        Host
    }
}
