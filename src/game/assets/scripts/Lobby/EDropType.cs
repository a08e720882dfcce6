/// <summary>
/// Byte-sized drop kinds, numbered 0 to 5 in declaration order.
/// </summary>
public enum EDropType : byte
{
    SoftCurrency,
    HardCurrency,
    LightningRune,
    IceRune,
    DeathRune,
    Energy
}
