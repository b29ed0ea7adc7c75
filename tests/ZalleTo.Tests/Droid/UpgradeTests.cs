/*
 * Drives the Android app with text commands through its upgrade, rewarded-ad, live-tutoring and
 * About screens, then checks the dumped screen text, the local config and user state, and the
 * records held by an in-process backend store. The backend store is reached through the extern
 * alias. Most tests launch with the problem tutorial marked done and send the page-loaded signal
 * before opening a menu. Each purchase attempted here ends refused or unverified. The tests
 * therefore also confirm that no subscription record reaches the store for the device's anonymous
 * user id.
 */
extern alias backend;
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Xunit;
using ZalleTo.Droid;

namespace ZalleTo.Tests.Droid
{
    /// <summary>Upgrade, billing, ads and About; the billing stand-in answers unpaid.</summary>
    public class UpgradeTests : DroidTest
    {
        /// <summary>
        /// Launch config that marks the problem tutorial complete, so the app starts on the problem
        /// screen with no tutorial in the way.
        /// </summary>
        const string Tutorialless = "problemtutorialcomplete=true";

        /// <summary>
        /// Read on every access rather than cached, so each test sees the backend's current store.
        /// </summary>
        static backend::Backend.Store Store { get { return backend::Backend.Server.Store; } }

        /// <summary>
        /// Shared path into the upgrade screen: launch, page-loaded signal, then the menu's upgrade
        /// action, returning the screen dump taken after it.
        /// </summary>
        static string Upgrade()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            Run("menu action_upgrade");
            return Screen();
        }

        static bool Subscribed(string anonUserId)
        {
            // Both record kinds are searched, so a subscription sent either signed in or
            // anonymously counts; the match is on the anonymous user id only.
            return Store.Records("subscribeApps").Concat(Store.Records("subscribeAppsAnonymous")).Any(r => r.AnonUserId == anonUserId);
        }

        [Fact]
        public void UpgradeShowsTheStorePricesAndThePurchaseIsRefused()
        {
            var screen = Upgrade();
            Assert.StartsWith("activity UpgradeActivity", screen);
            Assert.Contains("forms Label \"$9.99/month\"", screen);
            Assert.Contains("forms Label \"$39.99/year\"", screen);
            // The per-month line is the annual price over twelve: 39.99 / 12 = 3.3325, shown as
            // $3.33.
            Assert.Contains("forms Label \"Only $3.33/month\"", screen);

            // Choosing the annual plan and pressing Go attempts a purchase that is refused, so the
            // screen stays on UpgradeActivity with the store message.
            Run("tap $39.99/year");
            Run("tap Go");
            screen = Screen();
            Assert.Contains("renews at $39.99/year", screen);
            Assert.Contains("TextView \"The store is not available on this device.\"", screen);
            Assert.StartsWith("activity UpgradeActivity", screen);
            // The refusal is checked in three places: the config flag, the saved user state, and
            // the backend's subscription records.
            Assert.NotEqual("true", Config.Get("Subscribed"));
            Assert.False(UserStateDTO.getLocal().hasSubscription());
            Assert.False(Subscribed(Config.Get("anonUserId")));
        }

        [Fact]
        public void ASubscriberGetsThePlanUpgradeInsteadOfTheMonthlyAndAnnualChoice()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            // Once the device is an anonymous subscriber, the same menu action opens a screen with
            // the plan upgrade and without the annual price.
            AccountTests.BecomeAnonymousSubscriber();
            Run("menu action_upgrade");
            var screen = Screen();
            Assert.StartsWith("activity UpgradeActivity", screen);
            Assert.Contains("forms Button \"Upgrade plan\"", screen);
            Assert.DoesNotContain("$39.99/year", screen);
            Assert.DoesNotContain("crash", screen);
        }

        [Fact]
        public void APurchaseWhoseSignatureIAPVerifyRejectsIsNotSentToSubscribeApps()
        {
            // A fresh purchase token each run keeps the signed data and any server record unique
            // to this test.
            var purchase = new InAppBillingPurchase { Id = "GPA.0000-0000-0000-00001", ProductId = "monthlysteps", PurchaseToken = "token-" + Guid.NewGuid().ToString("N"), TransactionDateUtc = DateTime.UtcNow, State = PurchaseState.Purchased };
            // The signed data repeats the purchase's order id and token, so only the signature can
            // make verification fail.
            var signedData = "{\"orderId\":\"" + purchase.Id + "\",\"productId\":\"monthlysteps\",\"purchaseToken\":\"" + purchase.PurchaseToken + "\"}";
            // The purchase is queued for the billing plugin to return, paired with a signature
            // that the test expects IAP verification to reject.
            InAppBillingImplementation.PutPurchase(purchase, signedData, Convert.ToBase64String(new byte[256]));
            try
            {
                Upgrade();
                Run("tap Go");
                var screen = Screen();
                Assert.Contains("TextView \"The payment could not be verified.\"", screen);
                Assert.StartsWith("activity UpgradeActivity", screen);
                Assert.NotEqual("true", Config.Get("Subscribed"));
                Assert.False(Subscribed(Config.Get("anonUserId")));
            }
            finally
            {
                // Consuming the purchase in finally removes it even when an assertion fails, so
                // later tests do not find it queued.
                CrossInAppBilling.Current.ConsumePurchaseAsync(purchase.ProductId, purchase.PurchaseToken).Wait();
            }
        }

        [Fact]
        public void WatchingTheAdInsteadOpensTheStepsWithAdSbSUsed()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            // The steps request asks for ad-paid steps and carries a trial token, so the app
            // offers the rewarded ad instead of the steps.
            Run("js ViewStepsClick \"{'adSteps':true,'freeTrialToken':'trial1','asciiMath':'x+1=2','mathML':'<math><mi>x</mi></math>','topicId':'12','topicText':'Linear equations','solutionId':'s1'}\"");
            Assert.Contains("forms Label \"Watch an ad to see the steps\"", Screen());

            Run("tap Watch an ad to see the steps");
            var screen = Screen();
            Assert.StartsWith("activity AdActivity", screen);
            Assert.Contains("ad: rewarded ad", screen);

            // The "ad" command finishes the rewarded ad; only after it does the app post for the
            // steps.
            Assert.Equal("ok", Run("ad"));
            screen = Screen();
            Assert.StartsWith("activity StepsActivity", screen);
            // The posted body carries the trial token from the request and marks the ad-paid steps
            // as used.
            Assert.Contains("post: http://localhost:50759/AppsSteps {", screen);
            Assert.Contains("\"freeTrialToken\":\"trial1\"", screen);
            Assert.Contains("\"adSbSUsed\":true", screen);
            // AdActivity is no longer on the stack; only the problem screen and the steps screen
            // are left.
            Assert.Equal(new[] { "ProblemActivity", "StepsActivity" }, AndroidHost.Activities.Select(a => a.GetType().Name));
        }

        [Fact]
        public void AddLiveTutoringCancelsTheStoreSubscriptionThenTheTutoringPurchaseIsRefused()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            // An account the server gives free access (role Free, not Paid): the menu's upgrade offers it live tutoring.
            var email = "tutee-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            // A new server account given the Free role, so the upgrade menu leads to the tutoring
            // screen, not the subscription choice.
            var user = Store.NewUser(email, "secret12", null);
            user.Roles = (int)UserRoles.Free;
            Store.Save(user);
            // The device signs in through the API against the local backend, which makes this the
            // signed-in account.
            Assert.Equal(ResponseStatuses.Success, API.signIn(new signInUpData(email, "secret12", Globals.GetDeviceString())).status);
            Run("menu action_upgrade");
            var screen = Screen();
            Assert.StartsWith("activity UpgradeTutorActivity", screen);
            Assert.Contains("AddGradeInsurance forms Button", screen);

            Run("tap AddGradeInsurance");
            screen = Screen();
            // Exactly one store-subscription cancel record exists for this user, written before
            // the tutoring purchase is refused.
            Assert.Single(Store.Records("cancelGoogleSubscription"), r => r.UserId == user.UserId.ToString());
            Assert.Contains("TextView \"The store is not available on this device.\"", screen);
            Assert.StartsWith("activity UpgradeTutorActivity", screen);
            Assert.False(UserStateDTO.getLocal().hasSubscription());
        }

        [Fact]
        public void RestoreWithNoPurchasesShowsThatNoSubscriptionWasFound()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            Run("menu action_about");
            // Restoring with no purchases leaves the About screen open and shows a snackbar.
            Run("tap restoreView");
            var screen = Screen();
            Assert.StartsWith("activity AboutActivity", screen);
            Assert.Contains("snackbar: No subscription was found to restore.", screen);
            Assert.False(Subscribed(Config.Get("anonUserId")));
        }

        [Fact]
        public void AboutLinksStartTheStoreAndBrowserIntents()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            Run("menu action_about");
            Assert.Contains("verDetailTxt TextView \"Version 1.0\"", Screen());
            // Each link starts a VIEW intent that the screen dump lists; the About screen stays on
            // top after all four.
            foreach (var link in new[] { "rateUsView", "privacyView", "termsView", "helpView" })
                Run("tap " + link);
            var screen = Screen();
            Assert.Contains("intent: android.intent.action.VIEW market://details?id=com.example.solver.android", screen);
            Assert.Contains("intent: android.intent.action.VIEW https://www.solver.example/en-US/privacy", screen);
            Assert.Contains("intent: android.intent.action.VIEW https://www.solver.example/en-US/terms", screen);
            Assert.Contains("intent: android.intent.action.VIEW https://help.solver.example", screen);
            Assert.StartsWith("activity AboutActivity", screen);
        }

        [Fact]
        public void ScreensNothingStartsOpenWithTheirLayouts()
        {
            Launch(config: Tutorialless);
            Run("js PageLoaded");
            // Nothing in the app starts these; the test starts each as a launcher would, then goes back.
            foreach (var screenType in new[] { typeof(AccountActivity), typeof(AboutPrivacyActivity), typeof(AboutTermsActivity), typeof(NotificationsActivity), typeof(UpgradeCarouselActivity) })
            {
                var from = AndroidHost.CurrentActivity;
                // The start is posted to the host's main loop and run to idle, so the new activity
                // is created and laid out before the dump.
                AndroidHost.Post(() => from.StartActivity(new Intent(from, screenType)));
                AndroidHost.RunUntilIdle();
                var screen = Screen();
                Assert.StartsWith("activity " + screenType.Name, screen);
                Assert.DoesNotContain("crash", screen);
                // NotificationsActivity has no case, so for it only the start and the absence of a
                // crash are checked.
                switch (screenType.Name)
                {
                    case "AccountActivity": Assert.Contains("btnSignOut TextView", screen); break;
                    case "AboutPrivacyActivity": Assert.Contains("TextView \"Privacy policy\"", screen); break;
                    case "AboutTermsActivity": Assert.Contains("TextView \"Terms of use\"", screen); break;
                    case "UpgradeCarouselActivity": Assert.Contains("ll LinearLayout", screen); Assert.Contains("AnnualButton forms Button \"Go Premium\"", screen); break;
                }
                // Closing each screen with back makes every start come from ProblemActivity; the
                // carousel, started last, is left open.
                if (screenType != typeof(UpgradeCarouselActivity)) Run("back");
            }
            Assert.Equal(new[] { "ProblemActivity", "UpgradeCarouselActivity" }, AndroidHost.Activities.Select(a => a.GetType().Name));
        }
    }
}
