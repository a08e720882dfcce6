/// <summary>
/// Wave kinds, byte-backed, numbered 0 to 3 in order.
/// </summary>
public enum EWaveType : byte
{
    Start,
    EndDelay,
    Condition,
    ConditionalRepeatable
}
