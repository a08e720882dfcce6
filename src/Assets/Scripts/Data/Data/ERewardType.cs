/// <summary>
/// Reward kinds: soft currency, consumables or energy, byte-backed.
/// </summary>
public enum ERewardType : byte
{
    SoftCurrency,
    Consumable,
    Energy
}
