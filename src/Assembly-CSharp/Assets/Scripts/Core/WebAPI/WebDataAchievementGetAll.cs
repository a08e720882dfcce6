/// <summary>
/// Serializable WebData holding an array of AchievementId and unsigned Value pairs, empty by
/// default.
/// </summary>
[System.Serializable]
public class WebDataAchievementGetAll : WebData
{
    [System.Serializable]
    public class Entry
    {
        public int AchievementId;
        public uint Value;
    }

    public Entry[] Entries = new Entry[0];
}
