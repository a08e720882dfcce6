/// <summary>
/// Serializable WebData holding an array of entries, each with an id, a name, an image string,
/// points and a position, built either empty or from a given array.
/// </summary>
[System.Serializable]
public class WebDataLevelGet : WebData
{
    [System.Serializable]
    public class Entry
    {
        public long Id;
        public string Name = string.Empty;
        public string Image = string.Empty;
        public int Points;
        public int Position;

        public Entry()
        {
        }

        /// <summary>
        /// Leaves Position at 0, so SetPosition must fill it in separately.
        /// </summary>
        public Entry(long id, string name, string image, int points)
        {
            Id = id;
            Name = name;
            Image = image;
            Points = points;
        }

        public void SetName(string name)
        {
            Name = name;
        }

        public void SetPoints(int points)
        {
            Points = points;
        }

        public void SetPosition(int position)
        {
            Position = position;
        }
    }

    public Entry[] Entries = new Entry[0];

    public WebDataLevelGet()
    {
    }

    /// <summary>
    /// Keeps the given array itself rather than a copy, and a null argument leaves Entries null.
    /// </summary>
    public WebDataLevelGet(Entry[] entries)
    {
        Entries = entries;
    }
}
