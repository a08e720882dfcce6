/// <summary>
/// Two ad kinds: interstitial and rewarded video, byte-backed.
/// </summary>
public enum EAdType : byte
{
    Interstitial,
    RewardVideo
}
