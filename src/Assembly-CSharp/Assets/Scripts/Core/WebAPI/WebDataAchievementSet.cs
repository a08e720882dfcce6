/// <summary>
/// Serializable WebData that adds one unsigned Value to the base.
/// </summary>
[System.Serializable]
public class WebDataAchievementSet : WebData
{
    public uint Value;
}
