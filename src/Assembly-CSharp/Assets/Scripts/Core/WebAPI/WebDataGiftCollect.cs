/// <summary>
/// Serializable WebData that adds a single long Id to the base.
/// </summary>
[System.Serializable]
public class WebDataGiftCollect : WebData
{
    public long Id;
}
