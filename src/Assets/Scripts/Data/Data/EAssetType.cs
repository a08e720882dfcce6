/// <summary>
/// Asset kinds a loader can produce, from prefabs to text.
/// </summary>
public enum EAssetType : byte
{
    Prefab,
    Texture,
    Sprite,
    Audio,
    Text
}
