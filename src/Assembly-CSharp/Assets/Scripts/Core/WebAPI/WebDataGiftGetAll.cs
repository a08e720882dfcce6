/// <summary>
/// Serializable WebData listing entries of a long Id and FromId plus a byte ItemId and Value.
/// </summary>
[System.Serializable]
public class WebDataGiftGetAll : WebData
{
    [System.Serializable]
    public class Entry
    {
        public long Id;
        public long FromId;
        public byte ItemId;
        public byte Value;
    }

    public Entry[] Entries = new Entry[0];
}
