/// <summary>
/// Byte-backed equipment kinds: Weapon 0, Outfit 1, ThrowableWeapon 2.
/// </summary>
public enum EEquipmentType : byte
{
    Weapon,
    Outfit,
    ThrowableWeapon
}
