/// <summary>
/// Serializable WebData of progress nested by world: each world entry has a WId and level entries
/// with points, stars and a QuestCollected flag.
/// </summary>
[System.Serializable]
public class WebDataLevelGetProgress : WebData
{
    [System.Serializable]
    public class LevelEntry
    {
        public int LId;
        public int Points;
        public int Stars;
        public bool QuestCollected;
    }

    [System.Serializable]
    public class WorldEntry
    {
        public int WId;
        public LevelEntry[] Levels = new LevelEntry[0];
    }

    public WorldEntry[] Entries = new WorldEntry[0];
}
