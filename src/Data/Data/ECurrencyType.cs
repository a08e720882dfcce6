/// <summary>
/// Byte-backed choice of currency: Soft at zero, Hard at one.
/// </summary>
public enum ECurrencyType : byte
{
    Soft,
    Hard
}
