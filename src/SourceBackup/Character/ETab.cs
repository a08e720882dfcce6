/// <summary>
/// Byte-backed list of three tabs, Weapon, Outfit and Consumable, valued zero to two.
/// </summary>
public enum ETab : byte
{
    Weapon,
    Outfit,
    Consumable
}
