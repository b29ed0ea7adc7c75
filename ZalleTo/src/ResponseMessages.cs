namespace ZalleTo
{
    /// <summary>
    /// Message text of the responses the client builds itself when a call fails.
    /// </summary>
    public static class ResponseMessages
    {
        public const string Failure = "The request could not be completed.";
    }
}
