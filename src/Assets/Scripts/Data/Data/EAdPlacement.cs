/*
 * Ad placements: default, at startup, after a won level.
 */
namespace Data
{
    public enum EAdPlacement : byte
    {
        defaultPlacement,
        startup,
        postLevelWin
    }
}
