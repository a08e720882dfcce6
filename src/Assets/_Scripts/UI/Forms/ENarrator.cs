/// <summary>
/// Byte-backed list of six narrator kinds, Default first at zero.
/// </summary>
public enum ENarrator : byte
{
    Default,
    Neutral,
    Tutorial,
    Quest,
    DailyTreasure,
    Marie
}
