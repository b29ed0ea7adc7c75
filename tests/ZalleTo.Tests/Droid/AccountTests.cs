/*
 * Walks the account screens of the Android app through host commands: Launch starts the app, Run
 * issues a command such as tap, type, menu or result, and Screen returns the current screen as
 * text for the assertions. Users and records are seeded and read through the running backend's
 * Store, so each test can both prepare the server side and check what reached it. Sign-in tests
 * open the sign-in screen from the menu after the page has loaded; the create-account tests first
 * turn this install into an anonymous subscriber, and the settings test drives one signed-in user
 * through email, password, history and sign-out in that order.
 */
extern alias backend;
using System;
using System.Text;
using Android.Runtime;
using Xunit;

namespace ZalleTo.Tests.Droid
{
    /// <summary>Accounts: sign up, sign in, forgot password, Google and Facebook, create account, account settings.</summary>
    public class AccountTests : DroidTest
    {
        /// <summary>
        /// The config string most launches here are given; it sets problemtutorialcomplete to true.
        /// </summary>
        const string Tutorialless = "problemtutorialcomplete=true";
        /// <summary>
        /// The store of the running backend; tests seed users in it and read the requests it
        /// recorded.
        /// </summary>
        static backend::Backend.Store Store { get { return backend::Backend.Server.Store; } }

        /// <summary>Starts the app and opens the sign-in screen from the menu.</summary>
        static void OpenSignIn()
        {
            // The page-loaded event is raised before the menu is used.
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            Run("menu action_signin");
        }

        static void SignIn(string email, string password)
        {
            Run("type txt_email " + email);
            Run("type txt_password " + password);
            Run("tap btn_signinup");
        }

        [Fact]
        public void SignUpFromThePagePromptShowsThePasswordRuleThenSignsUp()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            Run("js ShowLogin");
            // Opened from the page's prompt, the screen shows the sign-up heading rather than
            // "Sign in".
            Assert.StartsWith("activity SignInUpActivity \"Let’s get you set up\"", Screen());

            // "abc" fails the rule shown: fewer than six characters and no digit.
            SignIn("signup@example.com", "abc");
            var screen = Screen();
            // Carriage returns are removed so the expected newline matches whatever line ending
            // the screen text uses.
            Assert.Contains("err_password_invalid TextView \"The password is not valid: it needs at least 6 characters, with a letter and a number.\"\n", screen.Replace("\r", ""));
            Assert.StartsWith("activity SignInUpActivity", screen);

            // "abc123x" has seven characters with letters and a digit, so it meets the rule.
            Run("type txt_password abc123x");
            Run("tap btn_signinup");
            screen = Screen();
            Assert.Contains("script: $.publish('apps/auth', [{\"userId\":", screen);
            Assert.Contains("\"email\":\"signup@example.com\"", screen);
            // The account exists on the server as well as locally.
            Assert.NotNull(Store.UserByEmail("signup@example.com"));
            Assert.True(UserStateDTO.getLocal().isSignedIn());
        }

        [Fact]
        public void SignInWithAWrongPasswordShowsItsErrorThenSignsIn()
        {
            Store.NewUser("signin@example.com", "abc123x", null);
            OpenSignIn();
            // "wrong123" meets the rule but is not this user's password; the screen still shows
            // the same password error and stays on sign-in.
            SignIn("signin@example.com", "wrong123");
            var screen = Screen();
            Assert.StartsWith("activity SignInUpActivity \"Sign in\"", screen);
            Assert.Contains("err_password_invalid TextView \"The password is not valid: it needs at least 6 characters, with a letter and a number.\"\n", screen.Replace("\r", ""));

            Run("type txt_password abc123x");
            Run("tap btn_signinup");
            screen = Screen();
            Assert.StartsWith("activity ProblemActivity", screen);
            // A sign-in clears the chat on the page before the user's state is published.
            Assert.Contains("script: $.publish('chat/clear')", screen);
            Assert.Contains("\"email\":\"signin@example.com\"", screen);
            Assert.Equal("signin@example.com", UserStateDTO.getLocal().email);
        }

        [Fact]
        public void ForgotPasswordShowsUnknownEmailThenTheCheckEmailDialog()
        {
            Store.NewUser("forgot@example.com", "abc123x", null);
            OpenSignIn();
            Run("tap txt_forgot");
            Run("type txt_email nobody@example.com");
            Run("tap btn_submit");
            var screen = Screen().Replace("\r", "");
            // An unknown address gets its own error instead of the dialog.
            Assert.Contains("err_email_not_found TextView \"No account was found with this email.\"\n", screen);

            Run("type txt_email forgot@example.com");
            Run("tap btn_submit");
            screen = Screen();
            Assert.Contains("\"Check your email for a link to reset your password.\"", screen);
            Assert.DoesNotContain("crash", screen);
            // The backend recorded a forgot-password request whose body names the known address.
            Assert.Contains(Store.Records("forgotPassword"), r => r.Body.Contains("forgot@example.com"));
            Run("tap btn_done");
            // Tapping done closes the dialog.
            Assert.DoesNotContain("dialog", Screen());
        }

        [Fact]
        public void SignInWithGoogleThroughItsSignInActivity()
        {
            OpenSignIn();
            Run("tap btn_google_view");
            // The Google button starts an activity for a result; the test answers it with the
            // "result" command.
            Assert.Contains("waiting for result of com.google.android.gms.auth.GOOGLE_SIGN_IN", Screen());
            // The result carries the account id and an id token built by GoogleIdToken below for
            // the same subject and email.
            Run("result OK id=g-100 idToken=" + GoogleIdToken("g-100", "google@example.com"));
            var screen = Screen();
            Assert.StartsWith("activity ProblemActivity", screen);
            Assert.Contains("\"email\":\"google@example.com\",\"mwadminId\":0,\"fbid\":0,\"GoogleId\":\"g-100\"", screen);
        }

        [Fact]
        public void SignInWithFacebookReadsTheProfileFromTheGraphStandIn()
        {
            // A Facebook user in the backend's graph with an id and an access token; the token is
            // handed back as the result of the Facebook activity.
            var fb = Store.NewFbUser("facebook@example.com", "Face", "Book");
            OpenSignIn();
            Run("tap btn_facebook_view");
            Assert.Contains("waiting for result of com.facebook.FacebookActivity", Screen());
            Run("result OK token=" + fb.AccessToken);
            var screen = Screen();
            Assert.StartsWith("activity ProblemActivity", screen);
            Assert.Contains("\"email\":\"facebook@example.com\",\"mwadminId\":0,\"fbid\":" + fb.Id + ",", screen);
            // The sign-in method is remembered in Config.
            Assert.Equal("Facebook", Config.Get("signInMethod"));
        }

        /// <summary>An anonymous subscriber: the account a validated anonymous purchase makes (a test's own call), on this install.</summary>
        internal static void BecomeAnonymousSubscriber()
        {
            // The subscriber is tied to this install's anonymous id; its id and token are saved as
            // the local user and then refreshed so the local copy carries the server's state.
            var u = Store.NewAnonymousSubscriber(Config.Get("anonUserId"));
            var state = new UserStateDTO { userId = u.UserId, token = u.Token };
            state.saveLocal();
            state.refreshUserState();
        }

        [Fact]
        public void CreateAccountForAnAnonymousSubscriberNeedsAPasswordThenOpensTheAccount()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            BecomeAnonymousSubscriber();
            Run("menu action_account");
            // For an anonymous subscriber the account menu opens account creation rather than
            // settings.
            Assert.StartsWith("activity CreateAccountActivity", Screen());

            Run("type txtEmail created@example.com");
            Run("tap btnNewAccount");
            // An email alone is refused until a password is given.
            Assert.Contains("errorPasswordEmpty TextView \"Please enter a password.\"\n", Screen().Replace("\r", ""));

            Run("type txtPassword abc123x");
            Run("tap btnNewAccount");
            var screen = Screen();
            Assert.StartsWith("activity SubscriptionActivity", screen);
            Assert.Contains("forms Label \"created@example.com\"", screen);
            Assert.Contains("snackbar: Your account is registered.", screen);
            // After creation the local user is no longer an anonymous subscriber.
            Assert.False(UserStateDTO.getLocal().isAnonymousSubscriber());
        }

        [Fact]
        public void CreateAccountThroughFacebookLinksTheProfileRead()
        {
            var fb = Store.NewFbUser("linked@example.com", "Link", "Ed");
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            BecomeAnonymousSubscriber();
            Run("menu action_account");
            Run("tap btnFacebookSignInUp");
            Run("result OK token=" + fb.AccessToken);
            var screen = Screen();
            Assert.StartsWith("activity SubscriptionActivity", screen);
            Assert.Contains("forms Label \"linked@example.com\"", screen);
            // The local user now carries the Facebook id of the profile read.
            Assert.Equal(fb.Id, UserStateDTO.getLocal().fbid);
        }

        [Fact]
        public void AccountSettingsChangeEmailAndPasswordClearHistoryAndSignOut()
        {
            var user = Store.NewUser("settings@example.com", "abc123x", null);
            OpenSignIn();
            SignIn("settings@example.com", "abc123x");
            Run("menu action_account");
            Assert.Contains("forms Label \"settings@example.com\"", Screen());

            Run("tap Update email");
            Run("type formEmailNewEmailText moved@example.com");
            Run("type formEmailCurPasswordText abc123x");
            // Tap and RunPending are used instead of Run so the screen can be read while the
            // update is still running; RunUntilIdle below lets it finish.
            HostCommands.Tap("formEmailBtnPay");
            AndroidHost.RunPending();
            // The tap has returned while the update is under way: the screen shows its loading dialog.
            var screen = Screen();
            Assert.StartsWith("activity EmailActivity", screen);
            Assert.Contains("Loading, please wait", screen);
            AndroidHost.RunUntilIdle();
            screen = Screen();
            Assert.StartsWith("activity SubscriptionActivity", screen);
            Assert.Contains("snackbar: Your email was updated.", screen);
            Assert.Contains("forms Label \"moved@example.com\"", screen);

            Run("tap Update password");
            Run("type txt_cur_password abc123x");
            Run("type txt_new_password xyz789q");
            Run("type txt_new_password2 xyz789q");
            Run("tap btn_update_password");
            Assert.Contains("snackbar: Your password was updated.", Screen());
            // The new password checks against the stored hash of the moved address, so both
            // changes reached the backend.
            Assert.True(backend::Backend.Store.Verify("xyz789q", Store.UserByEmail("moved@example.com").PasswordHash));

            Run("tap Clear history");
            // Clearing history asks for confirmation first.
            Run("tap OK");
            Assert.Contains("script: $.publish('chat/clear')", Screen());
            // The backend recorded the clear for this user, whose id is stored as a string.
            Assert.Contains(Store.Records("clearMessageHistory"), r => r.UserId == user.UserId.ToString());

            Run("tap Sign out");
            screen = Screen();
            Assert.StartsWith("activity ProblemActivity", screen);
            Assert.Contains("snackbar: You are signed out.", screen);
            Assert.Contains("script: $.publish('apps/logout')", screen);
            // Sign-out removes the signed-in state from the local user.
            Assert.False(UserStateDTO.getLocal().isSignedIn());
        }

        [Fact]
        public void AccountSettingsRestoreFindsNoSubscriptionToRestore()
        {
            OpenSignIn();
            // The user is seeded after the screen is open; only the sign-in that follows needs it.
            Store.NewUser("restore@example.com", "abc123x", null);
            SignIn("restore@example.com", "abc123x");
            Run("menu action_account");
            Assert.Contains("forms Label \"Restore subscription\"", Screen());

            Run("tap Restore subscription");
            var screen = Screen();
            Assert.Contains("snackbar: No subscription was found to restore.", screen);
            Assert.DoesNotContain("dialog", screen);
            // With nothing restored the subscription stays shown as off.
            Assert.Contains("forms Label \"Off\"", screen);
        }

        static string GoogleIdToken(string sub, string email)
        {
            // Base64url without padding: "+" and "/" become "-" and "_" and trailing "=" is
            // dropped, so "ab", Base64 "YWI=", becomes "YWI".
            Func<string, string> part = json => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            // Header, payload and a literal "signature" part joined by dots; the payload holds
            // only sub and email.
            return part("{\"alg\":\"RS256\"}") + "." + part("{\"sub\":\"" + sub + "\",\"email\":\"" + email + "\"}") + ".signature";
        }
    }
}
