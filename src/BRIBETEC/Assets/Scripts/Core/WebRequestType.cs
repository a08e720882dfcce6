// Values of the "type" field of the server's answer (WebContent<T>.Type); any other value is a normal answer.
public static class WebRequestType
{
    public const int None = 0;
    public const int Error = -1;
}
