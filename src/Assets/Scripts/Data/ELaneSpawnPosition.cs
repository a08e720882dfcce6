// Where the lane start position lies: lane 0 (Bottom), the middle lane (Center) or the last lane (Top)
public enum ELaneSpawnPosition : byte
{
    /// <summary>
    /// Values follow declaration order: Bottom 0, Center 1, Top 2.
    /// </summary>
    Bottom,
    Center,
    Top
}
