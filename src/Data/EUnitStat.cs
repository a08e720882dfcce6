/// <summary>
/// Byte-backed list of four unit stats, Life first at zero.
/// </summary>
public enum EUnitStat : byte
{
    Life,
    AttackSpeed,
    AxeSize,
    Movement
}
