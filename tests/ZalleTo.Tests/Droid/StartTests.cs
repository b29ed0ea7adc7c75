using Xunit;

namespace ZalleTo.Tests.Droid
{
    /// <summary>The start (issue 8): splash, problem screen, keyboard, subjects.</summary>
    public class StartTests : DroidTest
    {
        [Fact]
        public void LaunchOnlineReachesTheProblemScreenWithTheChatPageLoaded()
        {
            var screen = Launch();
            Assert.StartsWith("activity ProblemActivity \"Algebra\"", screen);
            Assert.Contains("webview WebView url http://localhost:50759/AppsChat js JavascriptInterface", screen);
            Assert.Contains("post: http://localhost:50759/AppsChat {\"version\"", screen);
            Assert.Contains("\"subject\":\"Algebra\"", screen);
            Assert.False(string.IsNullOrEmpty(Config.Get("anonUserId")));

            Run("js PageLoaded");
            screen = Screen();
            Assert.Contains("script: $.publish('apps/auth'", screen);
            Assert.Contains("script: $.publish('apps/setCulture'", screen);
            Assert.DoesNotContain("Loading", screen);
            Assert.DoesNotContain("crash", screen);
        }
    }
}
