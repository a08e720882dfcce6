/// <summary>
/// Byte audio categories: Music is 0, SFX 1, Ambience 2.
/// </summary>
public enum EAudioType : byte
{
    Music,
    SFX,
    Ambience
}
