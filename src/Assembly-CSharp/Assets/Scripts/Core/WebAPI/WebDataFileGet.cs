/// <summary>
/// Serializable WebData carrying a file name and its text content, both empty by default.
/// </summary>
[System.Serializable]
public class WebDataFileGet : WebData
{
    public string Filename = string.Empty;
    public string FileContent = string.Empty;
}
