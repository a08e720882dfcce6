/// <summary>
/// Pairs a backend gift entry with a daily product, exposing the entry's fields as properties that
/// read as zero when no entry was given.
/// </summary>
public class GiftProduct
{
    private WebDataGiftGetAll.Entry entry;

    public GiftProduct(WebDataGiftGetAll.Entry entry, Data.DailyProduct product)
    {
        this.Product = product;
        this.entry = entry;
    }

    public Data.DailyProduct Product { get; private set; }
    public long Id { get { return entry != null ? entry.Id : 0; } }
    public long From { get { return entry != null ? entry.FromId : 0; } }
    public byte ItemId { get { return entry != null ? entry.ItemId : (byte)0; } }
    public byte Value { get { return entry != null ? entry.Value : (byte)0; } }
}
