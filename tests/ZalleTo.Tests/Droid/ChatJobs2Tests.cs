/*
 * Drives the Android app through the DroidTest harness for the jobs the chat page opens: rating,
 * survey, sharing, live tutor, interstitial ad, session expiry and broadcast. Each test first
 * launches a new device with the tutorial marked complete, then sends PageLoaded before any other
 * page call. Page calls are `js` lines, and the checks read Screen() text and the backend store.
 * SignUp and Server need Launch to have run first, because Launch starts the backend and the fresh
 * install.
 */
extern alias backend;
using System;
using System.Linq;
using Xunit;

namespace ZalleTo.Tests.Droid
{
    /// <summary>Jobs the chat page opens: rating, survey, share and invite, live tutor, interstitial, session expiry, the broadcast.</summary>
    public class ChatJobs2Tests : DroidTest
    {
        const string Tutorialless = "problemtutorialcomplete=true";
        const string Rating = "js ShowRateSolution \"{'solutionId':12,'asciiMath':'x+1=2','subject':'Algebra','topicId':'5','topicText':'Linear equations'}\"";

        static backend::Backend.Store Server { get { return backend::Backend.Server.Store; } }

        /// <summary>A signed-in user on this device (the sign-up the account screens make).</summary>
        static string SignUp()
        {
            // The backend keeps its users for the whole process, so a new GUID gives each call an
            // email no earlier test signed up.
            var email = "jobs2" + Guid.NewGuid().ToString("N") + "@example.com";
            // Asserting success stops the test here if sign-up fails, instead of at a later and
            // less clear check.
            Assert.Equal(ResponseStatuses.Success, API.signUp(new signInUpData(email, "secret7", "test")).status);
            return email;
        }

        /// <summary>
        /// Hands the screen back unchanged once it holds no "crash" text, so a call can wrap
        /// Screen() or Relaunch() inline; any "crash" substring anywhere fails the test.
        /// </summary>
        static string Started(string screen)
        {
            Assert.DoesNotContain("crash", screen);
            return screen;
        }

        [Fact]
        public void FiveStarsOfASignedInUserLeadToTheStoreReviewOnce()
        {
            Launch(config: Tutorialless);
            var email = SignUp();
            Run("js PageLoaded");
            Run(Rating);
            Assert.Contains("ratings_layout LinearLayout", Screen());
            Run("tap ratings_layout:5");
            var screen = Started(Screen());
            // Tapping the fifth star makes rating 5, which is the value published here.
            Assert.Contains("script: $.publish('apps/solutionFeedback', [{\"solutionId\":12,\"asciiMath\":\"x+1=2\",\"mathML\":null,\"subject\":\"Algebra\",\"topicId\":\"5\",\"topicText\":\"Linear equations\",\"topicTransform\":null,\"rating\":5,\"comment\":\"\"}])", screen);
            Assert.Contains("script: $.publish('rating/success')", screen);
            Assert.Contains("\"Please rate us in the store.\"", screen);

            Run("tap Rate now");
            Assert.Contains("intent: android.intent.action.VIEW market://details?id=com.galmevex.syvilin.android", Screen());
            // For a signed-in user the click is kept on the server, not only on the device.
            Assert.True(Server.UserByEmail(email).AppReviewClicked);

            // The server now knows of the click (getAppReviewClick): no store prompt again.
            Run(Rating);
            Run("tap ratings_layout:5");
            screen = Started(Screen());
            Assert.Contains("rating/success", screen);
            Assert.DoesNotContain("dialog", screen);
        }

        [Fact]
        public void AnAnonymousUserIsAskedForTheStoreUntilFollowingTheLink()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            Run(Rating);
            Run("tap ratings_layout:3");
            Assert.DoesNotContain("dialog", Started(Screen()));   // fewer than five stars: no store prompt

            Run(Rating);
            Run("tap ratings_layout:5");
            Run("tap Cancel");
            Run(Rating);
            Run("tap ratings_layout:5");
            Run("tap Rate now");
            Assert.Equal("true", Config.Get("DidStoreRating"));
            Run(Rating);
            Run("tap ratings_layout:5");
            Assert.DoesNotContain("dialog", Screen());
        }

        [Fact]
        public void SurveyCommentIsSubmittedOrCancelled()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            Run("js SurveyOpenDialog \"{'surveyId':3,'responseId':9,'surveyText':'What could be better?'}\"");
            Assert.Contains("Question TextView \"What could be better?\"", Screen());
            Run("tap Submit");
            // An empty comment is not submitted; a message dialog appears and btnOk dismisses it.
            Assert.Contains("\"Please write a comment first.\"", Screen());
            Run("tap btnOk");
            Run("type Comment More examples please");
            Run("tap Submit");
            var screen = Started(Screen());
            Assert.Contains("script: $.publish('surveyText/surveySubmit', [{\"responseId\":9,\"surveyId\":3,\"details\":\"More examples please\"}])", screen);
            Assert.DoesNotContain("dialog", screen);

            // This opening has no surveyText, and backing out publishes a cancel with the two ids
            // only.
            Run("js SurveyOpenDialog \"{'surveyId':3,'responseId':10}\"");
            Run("back");
            Assert.Contains("script: $.publish('surveyText/surveyCancel', [{\"responseId\":10,\"surveyId\":3}])", Screen());
        }

        [Fact]
        public void ShareSendsAnInviteLinkAndOpeningItRecordsTheReceipt()
        {
            Launch(config: Tutorialless);
            var sender = Config.Get("anonUserId");
            Run("js PageLoaded");
            Run("js AppShareBubble");
            var screen = Started(Screen());
            Assert.Contains("intent: android.intent.action.CHOOSER {android.intent.extra.INTENT=android.intent.action.SEND type=text/plain {android.intent.extra.SUBJECT=", screen);
            // The backend keeps shortLink records from every test, so Single picks the one whose
            // shortLink appears in this share intent's text.
            var link = Server.Records("shortLink").Select(r => System.Text.Json.JsonDocument.Parse(r.Body).RootElement)
                .Single(r => screen.Contains("android.intent.extra.TEXT=" + r.GetProperty("shortLink").GetString() + "}"));
            Assert.Contains(Server.Records("addAppInvite"), r => r.AnonUserId == sender);

            // The friend has the app; the invite link opens it with the deep link carrying ?auid=.
            var longLink = new Uri(link.GetProperty("longDynamicLink").GetString());
            // The deep link the invite opens is the "link" query parameter of the long link, and
            // it carries the sender's anonUserId as auid.
            var deepLink = System.Web.HttpUtility.ParseQueryString(longLink.Query)["link"];
            Assert.EndsWith("&auid=" + sender, deepLink);
            // A new device gets its own anonUserId, the recipient; Relaunch then opens the app on
            // that device from the deep link.
            Launch(config: Tutorialless);
            var recipient = Config.Get("anonUserId");
            Started(Relaunch(deepLink));
            Assert.Contains(Server.Records("addAppInviteReceipt"), r => r.Body == "{\"senderAnonuserId\":\"" + sender + "\",\"recipientAnonUserId\":\"" + recipient + "\"}");
        }

        [Fact]
        public void LiveTutorRequestedFromTheStepsThenTheSessionStartsAndEnds()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            // A freeTrialToken lets the steps screen open for this anonymous user.
            Run("js ViewStepsClick \"{'freeTrialToken':'trial1','asciiMath':'x+1=2','mathML':'<math/>','topicId':'5','topicText':'Linear equations','solutionId':'44'}\"");
            Assert.StartsWith("activity StepsActivity", Screen());
            Run("js StudentRequestsTutor invite-7");
            var screen = Started(Screen());
            Assert.StartsWith("activity ProblemActivity \"Algebra\"", screen);
            Assert.Contains("script: $.publish('apps/requestTutor', ['invite-7'])", screen);
            // After the request the TutorInvite key is left empty.
            Assert.Equal("", Config.Get("TutorInvite"));

            Run("js TutorAcceptedInvite \"{'FirstName':'Ann'}\"");
            // Removing \r makes the check independent of line endings; with the title hidden, the
            // first line ends right after the activity name.
            Assert.StartsWith("activity ProblemActivity\n", Screen().Replace("\r", ""));   // the action bar hidden for the session
            Run("js RoomFinishedStudent");
            Assert.StartsWith("activity ProblemActivity \"Algebra\"", Started(Screen()));
        }

        [Fact]
        public void InterstitialAdBetweenProblems()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            Run("js ShowInterstitial");
            var screen = Started(Screen());
            Assert.StartsWith("activity AdActivity \"interstitial ad", screen);
            Assert.Contains("ad: interstitial ad", screen);
            // The host's "ad" command closes the interstitial, which returns to the problem
            // screen.
            Run("ad");
            Assert.StartsWith("activity ProblemActivity \"Algebra\"", Started(Screen()));
        }

        [Fact]
        public void AnEndedSessionShowsTheErrorAndRemovesTheLocalUser()
        {
            Launch(config: Tutorialless);
            var email = SignUp();
            // Starting a new server session for this user ends the one this device holds, and the
            // next start of the app finds it expired.
            Server.NewSession(Server.UserByEmail(email));   // signed in on another device: this device's session ends
            var screen = Started(Relaunch());
            Assert.Contains("txtMessage TextView \"Your session has expired. Please sign in again.\"", screen);
            Assert.False(UserStateDTO.getLocal().isSignedIn());
            Run("js PageLoaded");
            // Dismissing the message also clears the userSessionExpired key to empty.
            Run("tap btnOk");
            Assert.DoesNotContain("dialog", Screen());
            Assert.Equal("", Config.Get("userSessionExpired"));
        }

        [Fact]
        public void BroadcastPostsTheNotificationThatOpensTheProblemScreen()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            Run("broadcast com.galmevex.zalleto");
            Assert.Contains("notification: ZalleTo: Hi", Screen());
            Run("tap ZalleTo: Hi");
            var screen = Started(Screen());
            Assert.StartsWith("activity ProblemActivity \"Algebra\"", screen);
            Assert.Contains("post: http://localhost:50759/AppsChat", screen);   // a new problem screen posted its page
            // After the tap the notification is gone, so the host finds no view with that text.
            Assert.Equal("no view ZalleTo: Hi", Run("tap ZalleTo: Hi"));   // auto-cancelled
        }
    }
}
