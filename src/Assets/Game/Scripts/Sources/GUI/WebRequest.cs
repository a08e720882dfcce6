// Non-generic companion of WebRequest<T>: its Type is an int, so ERequestType holds int constants.
public static class WebRequest
{
    public static class ERequestType
    {
        public const int None = 0;
    }
}
