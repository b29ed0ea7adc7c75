/*
 * Tests the app's start: the first screen online and offline, the subject keyboards and their key
 * taps, the drawer's subjects, the insert dialogs and the first-run tutorial. Each test launches a
 * new device, and all but the tutorial test set the tutorial as complete so its overlay does not
 * cover the problem screen. Key taps and dialogs are checked through the keyboard/output scripts
 * they publish to the chat page.
 */
using Xunit;

namespace ZalleTo.Tests.Droid
{
    /// <summary>The start: splash, problem screen, keyboard, subjects, the first-run tutorial.</summary>
    public class StartTests : DroidTest
    {
        const string Tutorialless = "problemtutorialcomplete=true";

        [Fact]
        public void LaunchOnlineReachesTheProblemScreenWithTheChatPageLoaded()
        {
            // Launch returns the first settled screen, so its text can be checked without another
            // Screen() call.
            var screen = Launch();
            Assert.StartsWith("activity ProblemActivity \"Algebra\"", screen);
            Assert.Contains("webview WebView url http://localhost:50759/AppsChat js JavascriptInterface", screen);
            Assert.Contains("post: http://localhost:50759/AppsChat {\"version\":\"1.0\",\"culture\":\"en-US\",\"platform\":\"Android\"", screen);
            Assert.Contains("\"subject\":\"Algebra\"", screen);
            // The first online launch creates an anonymous user id and keeps it in Config.
            Assert.False(string.IsNullOrEmpty(Config.Get("anonUserId")));

            Run("js PageLoaded");
            screen = Screen();
            Assert.Contains("script: $.publish('apps/auth'", screen);
            Assert.Contains("script: $.publish('apps/setCulture', [{\"culture\":\"en-US\",\"device\":\"android1\"}])", screen);
            Assert.DoesNotContain("Loading", screen);
            Assert.DoesNotContain("crash", screen);
        }

        [Fact]
        public void LaunchOfflineThenRetryOnceOnline()
        {
            Assert.StartsWith("activity NoConnectionActivity", Launch(online: false));
            // A retry while still offline stays on the no-connection screen.
            Run("tap RetryButton");
            Assert.StartsWith("activity NoConnectionActivity", Screen());

            // The retry only reaches the problem screen after the host is switched online.
            Run("online on");
            Run("tap RetryButton");
            var screen = Screen();
            Assert.StartsWith("activity ProblemActivity", screen);
            Assert.Contains("post: http://localhost:50759/AppsChat", screen);
            Assert.DoesNotContain("crash", screen);
            Assert.False(string.IsNullOrEmpty(Config.Get("anonUserId")));
        }

        [Fact]
        public void KeyTapsPublishTheEditorKeyWithShiftAndThePopupRow()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            // Reading the screen here drops what was recorded so far, so the next check sees only
            // the key tap.
            Screen();
            Run("tap 7");
            Assert.Contains("script: $.publish('keyboard/output', [{\"id\":\"7\",\"code\":0,\"character\":\"7\"}])", Screen());

            Run("tap abc");
            // Shift applies to the next key only: q is published as Q, and w stays lowercase.
            Run("tap shift");
            Run("tap q");
            Run("tap w");
            var screen = Screen();
            Assert.Contains("[{\"id\":\"Q\",\"code\":0,\"character\":\"Q\"}]", screen);
            Assert.Contains("[{\"id\":\"w\",\"code\":0,\"character\":\"w\"}]", screen);

            Run("tap num");
            // Pressing and holding a key opens its popup row; tapping the row's second entry
            // publishes ">" and hides the row.
            Run("press <");
            Assert.Contains("popup KeyboardPopupRowView\n        - KeyPopupView \"<\"\n        - KeyPopupView \"<\"", Screen().Replace("\r", ""));
            Run("tap popup:2");
            screen = Screen();
            Assert.Contains("[{\"id\":\">\",\"code\":0,\"character\":\">\"}]", screen);
            Assert.Contains("popup KeyboardPopupRowView (gone)", screen);
        }

        [Fact]
        public void PickingASubjectInTheDrawerLoadsItsKeyboard()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            Run("drawer action_chemistry");
            var screen = Screen();
            Assert.StartsWith("activity ProblemActivity \"Chemistry\"", screen);
            // The chosen subject is kept in Config as well as published to the page.
            Assert.Equal("Chemistry", Config.Get("subject"));
            Assert.Contains("KeyView \"periodic table\"", screen);
            Assert.Contains("item action_chemistry \"Chemistry\" (checked)", screen);
            Assert.DoesNotContain("\"Algebra\" (checked)", screen);
            Assert.Contains("script: $.publish('apps/subject/set', ['Chemistry'])", screen);

            // The graphing subject loads its own page in place of the chat page.
            Run("drawer action_graphing");
            screen = Screen();
            Assert.Contains("webview WebView url http://localhost:50759/AppsGraphSubject js JavascriptInterface", screen);
            Assert.Contains("post: http://localhost:50759/AppsGraphSubject", screen);
            Assert.Contains("\"subject\":\"Graphing\"", screen);
            Assert.Equal("ok", Run("js GraphDone"));   // the graph-subject bridge, which the chat page's lacks
        }

        [Fact]
        public void MatrixTrigFunctionAndElementAreInsertedThroughTheirDialogs()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            Run("drawer action_linearalgebra");
            Run("tap matrix");
            // The matrix dialog's two spinners set the size, and insert publishes the matrix key
            // with a row and column count.
            Run("tap SpinnerRows:2");
            Run("tap SpinnerColumns:3");
            Run("tap insert");
            Assert.Contains("script: $.publish('keyboard/output', [{\"id\":\"matrix\",\"row\":3,\"col\":2}])", Screen());

            Run("drawer action_trigonometry");
            Run("tap trig");
            Assert.Contains("TrigButtonTextView \"arccos\"", Screen());
            // Choosing a function publishes it and closes the trig dialog.
            Run("tap arccos");
            var screen = Screen();
            Assert.Contains("script: $.publish('keyboard/output', [{\"id\":\"trig\",\"name\":\"arccos\"}])", screen);
            Assert.DoesNotContain("dialog", screen);

            Run("drawer action_chemistry");
            Run("tap periodic table");
            Assert.Contains("textView_c TextView \"Hydrogen\"", Screen());
            // The periodic table dialog opens on Hydrogen, and one step forward shows Helium,
            // whose symbol is inserted.
            Run("tap button_elementNext");
            Assert.Contains("textView_c TextView \"Helium\"", Screen());
            Run("tap button_insert");
            Assert.Contains("script: $.publish('keyboard/output', [{\"id\":\"element\",\"symbol\":\"He\"}])", Screen());
        }

        [Fact]
        public void TutorialOnTheFirstRunOnlyUntilItIsComplete()
        {
            // Without the Tutorialless key, a new install shows the tutorial overlay once the page
            // has loaded.
            Launch();
            Run("js PageLoaded");
            var screen = Screen();
            Assert.Contains("tutorials FrameLayout", screen);
            Run("tap tutorials");
            Assert.Contains("\"Take a picture of a problem.\"", Screen());
            // Skipping marks the tutorial complete in Config.
            Assert.Equal("ok", Run("tap skip2"));
            Assert.DoesNotContain("tutorials FrameLayout", Screen());
            Assert.Equal("true", Config.Get("problemtutorialcomplete"));

            // A new device that starts with the key set shows neither the tutorial nor any dialog.
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            screen = Screen();
            Assert.DoesNotContain("tutorials FrameLayout", screen);
            Assert.DoesNotContain("dialog", screen);
        }
    }
}
