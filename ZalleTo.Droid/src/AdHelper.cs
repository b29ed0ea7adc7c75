using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.Reward;
using Android.Gms.Ads.Rewarded;
using Plugin.CurrentActivity;
using System;

namespace ZalleTo.Droid
{
    public class AdHelper
    {
        static readonly string SandboxRewardedAdUnitId = "ca-app-pub-3940256099942544/5224354917";
        static readonly string ProductionRewardedAdUnitId = "<PRODUCTION_REWARDED_AD_UNIT_ID>";
        static readonly string SandboxInterstitialAdUnitId = "ca-app-pub-3940256099942544/1033173712";
        static readonly string ProductionInterstitialAdUnitId = "<PRODUCTION_INTERSTITIAL_AD_UNIT_ID>";
        public static RewardedAd RewardedAd;
        public static InterstitialAd InterstitialAd;

        public static string ViewStepsData;

        public static bool Error = false; //error receiving ad
        public static bool AdIsOld = false;

        public static bool Rewarded = false;

        public static void ChatResume()
        {
            if (RewardedAd == null)
            {
                LoadRewardedAd();
                return;
            }
            if (RewardedAd.IsLoaded && !Error && !AdIsOld)
            {
                return;
            }
            LoadRewardedAd();
        }

        public static void LoadInterstitialAd(Context context)
        {
            InterstitialAd = new InterstitialAd(context);
#if DEBUG
            var id = SandboxInterstitialAdUnitId;
#else
            var id = ProductionInterstitialAdUnitId;
#endif
            InterstitialAd.AdUnitId = id;
            InterstitialAd.LoadAd(new AdRequest.Builder().Build());
            InterstitialAd.RewardedVideoAdFailedToLoad += (object sender, RewardedVideoAdFailedToLoadEventArgs args) =>
            {
                return;
            };

        }

        public static void ShowInterstitialAd(Activity activity)
        {
            activity.RunOnUiThread(() =>
            {
                if (InterstitialAd.IsLoaded)
                {
                    InterstitialAd.Show();
                }
            });
        }

        public static void LoadRewardedAd()
        {
            var activity = CrossCurrentActivity.Current.Activity;
#if DEBUG
            var id = SandboxRewardedAdUnitId;
#else
            var id = ProductionRewardedAdUnitId;
#endif
            RewardedAd = new RewardedAd(activity, id);
            AdIsOld = false;
            Error = false;
            RewardedAd.LoadAd(new AdRequest.Builder().Build(), new SyvilinRewardedAdLoadCallback());
        }

        public static void ShowForSteps(Activity activity)
        {
            if (RewardedAd.IsLoaded)
            {
                RewardedAd.Show(activity, new SyvilinRewardedAdCallback());
                activity.Finish();
            }
        }

        public static void OnAdOpened()
        {
            //If the opened event fires, the user did not earn the reward
            //But if the closed event follows without the reward event, the user interrupted the ad
            //Therefore, by setting Rewarded = false on the opened event, we can remember that if the ad
            //was interrupted.
            Rewarded = false;
        }

        public static void OnAdRewarded()
        {
            Rewarded = true;
            AdIsOld = true;
            Log("Ad rewarded.");
        }

        public static void OnAdClosed()
        {
            LoadRewardedAd();
        }

        public static void OnAdFailed(int errorCode, string action)
        {
            Error = true;
            Log($"Ad failed to {action}. Error Code: {errorCode}.");
        }

        public static void Log(string message)
        {
            try
            {
                string idString = Config.Get("anonUserId");
                if (string.IsNullOrEmpty(idString))
                {
                    return;
                }
                int id = Convert.ToInt32(idString);
                var testGroup = id % 10;
            }
            catch (Exception e)
            {
                Globals.LogException("ZalleTo.Droid.AdHelper.Log", e);
            }
        }
    }

    public class SyvilinRewardedAdCallback : RewardedAdCallback
    {
        public override void OnRewardedAdOpened()
        {
            base.OnRewardedAdOpened();
            AdHelper.OnAdOpened();
        }

        public override void OnRewardedAdFailedToShow(int p0)
        {
            base.OnRewardedAdFailedToShow(p0);
            AdHelper.OnAdFailed(p0, "show");
        }

        public override void OnUserEarnedReward(IRewardItem p0)
        {
            base.OnUserEarnedReward(p0);
            AdHelper.OnAdRewarded();
        }

        public override void OnRewardedAdClosed()
        {
            base.OnRewardedAdClosed();
            AdHelper.OnAdClosed();
        }
    }

    public class SyvilinRewardedAdLoadCallback : RewardedAdLoadCallback
    {
        public override void OnRewardedAdFailedToLoad(int p0)
        {
            base.OnRewardedAdFailedToLoad(p0);
            AdHelper.OnAdFailed(p0, "load");
        }

        public override void OnRewardedAdLoaded()
        {
            base.OnRewardedAdLoaded();
        }
    }
}
