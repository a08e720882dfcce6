/// <summary>
/// Serializable WebData with a Name and an Image string, both empty by default.
/// </summary>
[System.Serializable]
public class WebDataUserGetInformation : WebData
{
    public string Name = string.Empty;
    public string Image = string.Empty;
}
