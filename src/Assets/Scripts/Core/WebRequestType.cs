// Values of the "type" field of the server's answer (WebContent<T>.Type): 0 is an error, any other value a normal answer.
public static class WebRequestType
{
    /// <summary>
    /// Compared with the answer's Type; any other value counts as success.
    /// </summary>
    public const int Error = 0;
}
