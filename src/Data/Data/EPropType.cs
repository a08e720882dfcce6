/// <summary>
/// Byte-backed prop kind, where None is zero and Ground is one.
/// </summary>
public enum EPropType : byte
{
    None,
    Ground
}
