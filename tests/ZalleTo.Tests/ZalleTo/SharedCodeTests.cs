/*
 * Tests the shared app code against the local SQLite file and the local host: config storage,
 * saved user state and sign-out, migration of the old user record, base URLs, and subscription
 * rules. All three classes share one xUnit collection, so they do not run in parallel over the
 * static AppState and its database file. Each test's constructor calls AppState.Start, so every
 * test begins with empty user tables, only the host in config, and the network reported off.
 */
using System;
using SQLite;
using Xunit;
using ZalleTo;
using ZalleTo.Tests.Shared;

namespace ZalleTo.Tests
{
    [Collection("ZalleTo app state")]
    public class LocalStateTests
    {
        public LocalStateTests() { AppState.Start(); }

        [Fact]
        public void ConfigIsKeptInTheDatabaseFile()
        {
            // The second write replaces the first, and Init afterwards keeps the stored value
            // instead of resetting it.
            Config.Set("subject", "Calculus");
            Config.Set("subject", "Chemistry");
            Config.Init();

            Assert.Equal("Chemistry", Config.Get("subject"));
            // A key that was never set reads as an empty string, not null.
            Assert.Equal("", Config.Get("never set"));
            // A separate connection reads the row straight from the file, showing the value was
            // written to disk.
            using (var other = new SQLiteConnection(AppState.DbPath))
            {
                Assert.Equal("Chemistry", other.Find<ConfigLocal>("subject").Value);
            }
        }

        [Fact]
        public void ConfigInitDefaultsTheSubject()
        {
            // Start left no subject, so Init supplies the default.
            Config.Init();

            Assert.Equal("Algebra", Config.Get("subject"));
        }

        [Fact]
        public void UserStateIsSavedReadBackAndSignedOut()
        {
            // After Start the user table is empty, so nothing is signed in.
            Assert.False(UserStateDTO.getLocal().isSignedIn());

            new UserStateDTO { userId = 42, email = "a@example.org", UserRoles = UserRoles.StepByStep | UserRoles.Tutor, subEndDate = new DateTime(2030, 1, 2) }.saveLocal();
            var read = UserStateDTO.getLocal();
            Assert.True(read.isSignedIn());
            Assert.Equal("a@example.org", read.email);
            Assert.Equal(UserRoles.StepByStep | UserRoles.Tutor, read.UserRoles);
            Assert.Equal(new DateTime(2030, 1, 2), read.subEndDate);

            // Signing out clears the saved state and asks the chat view to publish the logout
            // event, which RecordingChatClient captures in Scripts.
            API.signOut();

            Assert.False(UserStateDTO.getLocal().isSignedIn());
            Assert.Contains("$.publish('apps/logout')", AppState.Scripts);
        }

        [Fact]
        public void StartupMigratesTheOldUserOnce()
        {
            // Only an old-format user is saved here; no current user state exists before init.
            new SyvilinUserDTO { MWuserID = 7, MWemail = "old@example.org", MWSubscriptionSource = SubscriptionSources.GooglePlay, MWSubscriptionType = SubscriptionTypes.Yearly }.saveLocal();

            // Init copies the old user into the current user state, signs the old record out, and
            // records the platform in config.
            API.init("android");

            var state = UserStateDTO.getLocal();
            Assert.Equal(7, state.userId);
            Assert.Equal("old@example.org", state.email);
            Assert.Equal(SubscriptionTypes.Yearly, state.MWSubscriptionType);
            Assert.False(SyvilinUserDTO.getLocal().isSignedIn());
            Assert.Equal("android", Config.Get("platform"));

            // After sign-out, a second init finds the old record signed out and does not copy it
            // again.
            API.signOut();
            API.init("android");
            Assert.False(UserStateDTO.getLocal().isSignedIn());
        }

        [Fact]
        public void SignedInStateWinsOverTheOldUser()
        {
            new UserStateDTO { userId = 5, email = "new@example.org" }.saveLocal();
            new SyvilinUserDTO { MWuserID = 7, MWemail = "old@example.org" }.saveLocal();

            // The signed-in current user with id 5 is kept; the old user with id 7 is not copied
            // over it.
            API.init("android");

            Assert.Equal(5, UserStateDTO.getLocal().userId);
        }
    }

    [Collection("ZalleTo app state")]
    public class HostTests
    {
        public HostTests() { AppState.Start(); }

        [Fact]
        public void LocalHostGivesTheLoopbackBaseUrls()
        {
            // The Topics service uses a different port and path prefix from the others; the auth
            // URL is the bare host.
            Assert.Equal("http://localhost:50759/localapi/", ApiClient.GetBaseUrl(ApiClient.Service.ApiGeneral));
            Assert.Equal("http://localhost:50759/localapiuser/", ApiClient.GetBaseUrl(ApiClient.Service.ApiUser));
            Assert.Equal("http://localhost:50759/localsolver/", ApiClient.GetBaseUrl(ApiClient.Service.Solver));
            Assert.Equal("http://localhost:50990/solver/", ApiClient.GetBaseUrl(ApiClient.Service.Topics));
            Assert.Equal("http://localhost:50759/localdata/", ApiClient.GetBaseUrl(ApiClient.Service.Data));
            Assert.Equal("http://localhost:50759/localblob/", ApiClient.GetBaseUrl(ApiClient.Service.Blob));
            Assert.Equal("http://localhost:50759/", ApiClient.GetBaseUrl(ApiClient.Service.Auth));
            Assert.Equal("http://localhost:50759/localapiuser/", ApiClient.GetBaseUrl(ApiClient.Service.subscriptions));
            Assert.Equal("http://localhost:50759/AppsChat", Globals.ChatViewportUrl());
        }
    }

    [Collection("ZalleTo app state")]
    public class SubscriptionRulesTests
    {
        public SubscriptionRulesTests() { AppState.Start(); }

        [Fact]
        public void OnlyTheStepByStepRoleCountsAsSubscribed()
        {
            // Tutor and Premium together satisfy none of the three subscription checks.
            var user = new UserStateDTO { userId = 3, email = "x@syvilin", UserRoles = UserRoles.Tutor | UserRoles.Premium };
            Assert.False(user.hasSubscription());
            Assert.False(user.isAnonymousSubscriber());
            Assert.False(user.wasSubscribed());

            user.UserRoles |= UserRoles.StepByStep;
            // Adding StepByStep makes all three true, even with an end date three days past, so
            // these checks do not compare that date with now.
            user.subEndDate = DateTime.Now.AddDays(-3);
            Assert.True(user.hasSubscription());
            Assert.True(user.isAnonymousSubscriber());
            Assert.True(user.wasSubscribed());
        }

        [Theory]
        [InlineData("syvilin.steps.monthly", SubscriptionTypes.Monthly)]
        [InlineData("com.galmevex.syvilin.annual", SubscriptionTypes.Yearly)]
        [InlineData("syvilin.tutoring.annual", SubscriptionTypes.YearlyTutoring)]
        [InlineData("monthly", SubscriptionTypes.NotSet)]
        public void ProductIdsGiveSubscriptionTypes(string productId, SubscriptionTypes expected)
        {
            // Each full product id maps to its type; "monthly" alone maps to NotSet.
            Assert.Equal(expected, IAP.GetSubType(productId));
        }

        [Fact]
        public async System.Threading.Tasks.Task GooglePurchaseIsNotValidOffline()
        {
            // With Connected false from Start, validation returns false and no subscription is
            // saved locally.
            Assert.False(await IAP.validateGoogleReceipt("pkg", "monthly", "token", "order", 9.99m));
            Assert.False(UserStateDTO.getLocal().hasSubscription());
        }

        [Fact]
        public void RefreshKeepsLocalStateWhenOffline()
        {
            var user = new UserStateDTO { userId = 9, UserRoles = UserRoles.StepByStep };
            user.saveLocal();

            // Offline, refreshing keeps the saved StepByStep role, so the user still counts as
            // subscribed.
            user.refreshUserState();

            Assert.True(UserStateDTO.getLocal().hasSubscription());
        }
    }
}
