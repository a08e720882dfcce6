/// <summary>
/// Byte-backed list of five scenes, with Start as value zero.
/// </summary>
public enum EScene : byte
{
    Start,
    Main,
    Game,
    Editor,
    DevLevelSelection
}
