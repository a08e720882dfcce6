/// <summary>
/// Byte-backed three-state value, None, Lock or Unlock; IPausable.SetPlayState takes one.
/// </summary>
public enum ELocked : byte
{
    None,
    Lock,
    Unlock
}
