/// <summary>
/// Serializable WebData listing files, each with a ushort Id, a Filename and an int FileVersion,
/// empty by default.
/// </summary>
[System.Serializable]
public class WebDataFileGetList : WebData
{
    [System.Serializable]
    public class Entry
    {
        public ushort Id;
        public string Filename = string.Empty;
        public int FileVersion;
    }

    public Entry[] Entries = new Entry[0];
}
