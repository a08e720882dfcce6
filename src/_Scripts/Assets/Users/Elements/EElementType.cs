/// <summary>
/// Byte bit flags, so elements combine: Fire | Ice is 3.
/// </summary>
[System.Flags]
public enum EElementType : byte
{
    None = 0,
    Fire = 1,
    Ice = 2,
    Lightning = 4,
    Death = 8,
    Nature = 16
}
