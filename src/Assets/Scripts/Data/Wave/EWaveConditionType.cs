/// <summary>
/// Wave condition kinds: everything killed, or time passed.
/// </summary>
public enum EWaveConditionType : byte
{
    AllKilled,
    TimePassed
}
