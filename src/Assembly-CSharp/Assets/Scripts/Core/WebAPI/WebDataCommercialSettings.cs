/// <summary>
/// Serializable WebData that adds no fields of its own to the base.
/// </summary>
[System.Serializable]
public class WebDataCommercialSettings : WebData
{
}
