using Ocr;

namespace ZalleTo.Tests.Ocr
{
    /// <summary>
    /// One recognition engine for the tests: it loads about 3 MB of weights.
    /// </summary>
    internal static class Engine
    {
        public static readonly RecognitionEngine Shared = new RecognitionEngine();
    }
}
