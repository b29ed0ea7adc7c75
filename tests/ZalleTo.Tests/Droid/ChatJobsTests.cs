/*
 * Drives the Android app through DroidTest for the chat page's jobs: topic lists and search, the
 * steps screen and its access rules, glossary, graph, examples and voice input. Start gives each
 * test a tutorial-less new device with the page loaded and the screen's recorded lines already
 * read, so later Screen() calls show only what the test's own commands caused. Kept reads backend
 * records of one kind made by the current device, since the store keeps records from every earlier
 * test. Steps is the page's call that opens the steps screen, and tests derive variants of it with
 * string Replace.
 */
extern alias backend;
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace ZalleTo.Tests.Droid
{
    /// <summary>
    /// The jobs the chat page opens: topics, steps, glossary, graph, examples, voice input.
    /// The page's calls are `js` lines; their JSON is written with single quotes, as Json.NET reads it.
    /// </summary>
    public class ChatJobsTests : DroidTest
    {
        const string Tutorialless = "problemtutorialcomplete=true";
        /// <summary>
        /// Keys are unquoted and values single-quoted, which Json.NET accepts; adSteps is false and
        /// freeTrialToken is empty, so access depends on the user's credits or subscription.
        /// </summary>
        const string Steps = "js ViewStepsClick \"{asciiMath:'x^2-9=0',mathML:'<math><mi>x</mi></math>',topicId:'12',topicText:'Solve by factoring',solutionId:'41',freeTrialToken:'',adSteps:false}\"";

        static void Start()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            // Reading the screen here drops what launching and PageLoaded recorded.
            Screen();
        }

        static backend::Backend.Record[] Kept(string kind)
        {
            // Config.Get runs on every call, so the filter uses the anonUserId of the device
            // launched last.
            return backend::Backend.Server.Store.Records(kind).Where(r => r.AnonUserId == Config.Get("anonUserId")).ToArray();
        }

        [Fact]
        public void TopicsArePagedSearchedAndChosenAndAMissingTopicIsSurveyed()
        {
            Start();
            Run("js EditorState \"{asciiText:'x^2-9=0',mathML:'<math></math>'}\"");
            Run("js ShowTopics \"{topics:[{id:'1',text:'Solve by factoring'},{id:'2',text:'Find the roots'}],nextIndex:2,moreTopics:true}\"");
            Assert.Contains("text1 TextView \"More topics\"", Screen());
            // Rows count from 1: with two topics, row 3 is the "More topics" row, and tapping it
            // asks the page for the page starting at nextIndex 2.
            Run("tap lvTopics:3");
            Assert.Contains("script: $.publish('apps/nextTopics', [2])", Screen());
            Run("js NextTopicPage \"{topics:[{id:'3',text:'Graph the parabola'}],nextIndex:3,moreTopics:false}\"");
            Run("tap searchButton");
            Assert.Contains("script: $.publish('apps/getTopicsForSearch')", Screen());
            Run("js TopicsForSearch \"{topics:[{id:'1',text:'Solve by factoring'},{id:'2',text:'Find the roots'},{id:'3',text:'Graph the parabola'}],nextIndex:0,moreTopics:false}\"");
            Run("type etSearch parab");
            // The search "parab" leaves only "Graph the parabola", so it becomes row 1, and the
            // search text goes out with the chosen topic.
            Run("tap lvTopics:1");
            var screen = Screen();
            Assert.Contains("script: $.publish('apps/solveCustomText', [{\"id\":\"3\",\"text\":\"Graph the parabola\",\"customData\":null,\"searchText\":\"parab\"}])", screen);
            Assert.DoesNotContain("dialog", screen);
            Assert.Empty(Kept("addTopicAbandon"));

            // "I don't see my topic": the survey, and the list left unchosen counts as abandoned (once).
            Run("js ShowTopics \"{topics:[{id:'1',text:'Solve by factoring'}],nextIndex:1,moreTopics:false}\"");
            // With one topic and moreTopics false, row 2 opens the missing-topic survey instead of
            // choosing a topic.
            Run("tap lvTopics:2");
            Assert.Contains("txtSuggestion EditText", Screen());
            Run("type txtSuggestion difference of squares");
            Run("tap btnSubmit");
            Assert.DoesNotContain("dialog", Screen());
            Assert.Contains("\"comments\":\"difference of squares\"", Assert.Single(Kept("saveTopicSurvey")).Body);
            Assert.Contains("\"problemText\":\"x^2-9=0\"", Assert.Single(Kept("addTopicAbandon")).Body);
        }

        [Fact]
        public void StepsNeedCreditsOrASubscriptionElseTheUpgradeScreen()
        {
            Start();
            Run(Steps);   // anonymous
            Assert.StartsWith("activity UpgradeActivity", Screen());
            Run("back");

            var user = API.signUp(new signInUpData("steps" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com", "secret12", "android1")).userState;
            // No status assertion here; a positive userId shows the sign-up worked.
            Assert.True(user.userId > 0);
            Run(Steps);   // signed in, no subscription, no credits
            Assert.StartsWith("activity UpgradeActivity", Screen());
            Run("back");

            // One steps credit on the server is enough to open the steps screen, even without a
            // subscription.
            backend::Backend.Server.Store.AddCredits(user.userId, (int)CreditType.Steps, 1);
            Run(Steps);
            var screen = Screen();
            Assert.StartsWith("activity StepsActivity", screen);
            Assert.Contains("wvSteps WebView url http://localhost:50759/AppsSteps js JavascriptInterface page \"Steps Solve by factoring x\"", screen);
            Assert.Contains("\"userid\":\"" + user.userId + "\"", screen);
            Assert.Contains("\"adSbSUsed\":false", screen);
            // PageLoaded from the steps page removes its Loading indicator.
            Run("js PageLoaded");
            Assert.DoesNotContain("Loading", Screen());
        }

        [Fact]
        public void FreeTrialTokenOpensStepsUnlessForAdStepsAndForcedSignUpAsksFirst()
        {
            // forceSignUp makes an anonymous steps request show the sign-up popup over the problem
            // screen instead of opening anything.
            Launch(config: new[] { Tutorialless, "forceSignUp=true" });
            Run("js PageLoaded");
            Run(Steps);
            var popup = Screen();
            Assert.StartsWith("activity ProblemActivity", popup);
            Assert.Contains("\"Sign up\"", popup);
            Run("back");

            // A free-trial token does not cover ad steps, which still lead to the upgrade screen.
            Run(Steps.Replace("adSteps:false", "adSteps:true").Replace("freeTrialToken:''", "freeTrialToken:'t1'"));
            Assert.StartsWith("activity UpgradeActivity", Screen());
            Run("back");
            // The same token with adSteps false opens the steps screen and is passed on in its
            // page data.
            Run(Steps.Replace("freeTrialToken:''", "freeTrialToken:'t1'"));
            var screen = Screen();
            Assert.StartsWith("activity StepsActivity", screen);
            Assert.Contains("\"freeTrialToken\":\"t1\"", screen);
        }

        [Fact]
        public void GlossaryShowsTheDefinitionAndTheInsertedHeightResizesIt()
        {
            Start();
            Run("js OpenGlossary 11");
            var screen = Screen();
            Assert.Contains("post: http://localhost:50759/AppsDefinition {\"culture\":\"en-US\",\"platform\":\"Android\",\"definitionId\":11}", screen);
            Assert.Contains("webView WebView url http://localhost:50759/AppsDefinition js JavascriptInterface page \"Definition quadratic A polynomial of degree two", screen);
            // The height the page reports is set on the definition page's body as given.
            Run("js DefinitionInserted 96.5");
            Assert.Contains("script: $('body').height(96.5)", Screen());
        }

        [Fact]
        public void GraphShowsTheInputAndZoomsAndAnEmptyInputClosesWithASnackbar()
        {
            Start();
            Run("js OpenGraph \"{graphInput:'y=2x+1'}\"");
            var screen = Screen();
            Assert.StartsWith("activity GraphActivity \"Graph\"", screen);
            Assert.Contains("post: http://localhost:50759/AppsGraph {\"culture\":\"en-US\",\"platform\":\"Android\",\"graphinput\":\"y=2x+1\"}", screen);
            Assert.Contains("page \"Graph y=2x+1\"", screen);
            // GraphDone from the graph page clears its Loading indicator.
            Run("js GraphDone");
            Run("tap zoomIn");
            screen = Screen();
            Assert.DoesNotContain("Loading", screen);
            Assert.Contains("script: $.publish('graph/zoomin')", screen);

            Run("back");
            // An empty graph input opens no graph screen; the app stays on the problem screen and
            // records a snackbar message.
            Run("js OpenGraph \"{graphInput:''}\"");
            screen = Screen();
            Assert.StartsWith("activity ProblemActivity", screen);
            Assert.Contains("snackbar: There is nothing to graph.", screen);
            // A snackbar view would print as `snackbar "`, so only the recorded `snackbar:` line
            // is present.
            Assert.DoesNotContain("snackbar \"", screen);   // it went with the graph screen
        }

        [Fact]
        public void AnExampleChosenFromTheListIsSolvedOnTheProblemScreen()
        {
            Start();
            Run("menu action_examples");
            Assert.Contains("title TextView \"Linear Equations\"", Screen());
            Run("type tvSearch poly");
            Run("tap lvListChapters:1");
            Assert.StartsWith("activity ExamplesSubActivity \"Polynomials\"", Screen());
            Run("tap lvListChapters:1");
            var screen = Screen();
            Assert.StartsWith("activity ProblemActivity", screen);
            var published = screen.Split('\n').Single(l => l.StartsWith("script: $.publish('apps/solveExample'"));
            Assert.Contains("\"topicText\":\"Factor\"", published);
            // 13 is the length of the `"asciiText":"` prefix, and the split ends the value at its
            // closing quote; the value is Base64, which has no quote characters.
            var ascii = published.Substring(published.IndexOf("\"asciiText\":\"") + 13).Split('"')[0];
            // The example's coefficients are not fixed, so the decoded text is matched by pattern.
            Assert.Matches(@"^x\^2\+\d+x\+\d+$", Encoding.UTF8.GetString(Convert.FromBase64String(ascii)));
        }

        [Fact]
        public void SpokenProblemIsPublishedToThePage()
        {
            Start();
            Run("js SpeechToText");
            Assert.Contains("waiting for result of android.speech.action.RECOGNIZE_SPEECH", Screen());
            // Of the two recognised results, only the first is published to the page.
            Run("result ok \"android.speech.extra.RESULTS=[x squared minus nine,x squared]\"");
            Assert.Contains("script: $.publish('speechToText/result', [{\"text\":\"x squared minus nine\",\"version\":\"android_9\"}])", Screen());
        }
    }
}
