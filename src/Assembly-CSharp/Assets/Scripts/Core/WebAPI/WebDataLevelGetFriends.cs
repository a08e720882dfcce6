/// <summary>
/// Serializable WebData listing entries of an Id, a Name and an Image string, plus a WorldId and a
/// LevelId.
/// </summary>
[System.Serializable]
public class WebDataLevelGetFriends : WebData
{
    [System.Serializable]
    public class Entry
    {
        public long Id;
        public string Name = string.Empty;
        public string Image = string.Empty;
        public int WorldId;
        public int LevelId;
    }

    public Entry[] Entries = new Entry[0];
}
