/// <summary>
/// Byte-backed list of effect kinds, with None as the zero default.
/// </summary>
public enum EEffectType : byte
{
    None,
    Fire,
    FireRing,
    Ice,
    Lightning,
    DeathAxe,
    UnitPoof
}
