/// <summary>
/// Byte-backed play state: Stop is zero, then Playing and Paused.
/// </summary>
public enum EPlayState : byte
{
    Stop,
    Playing,
    Paused
}
