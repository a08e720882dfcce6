/// <summary>
/// Byte-backed tutorial kind whose only value is Content, at zero.
/// </summary>
public enum ETutorialType : byte
{
    Content
}
