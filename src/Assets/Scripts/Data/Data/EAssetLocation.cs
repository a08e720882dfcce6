/// <summary>
/// Where an asset loads from: Resources or StreamingAssets.
/// </summary>
public enum EAssetLocation : byte
{
    resources,
    streamingAssets
}
