namespace ZalleTo
{
    /// <summary>
    /// Developer machine addresses for API.DevIp; None (empty, as an unset config reads) means no
    /// proxy.
    /// </summary>
    public static class LocalIp
    {
        public const string None = "";
    }
}
