/*
 * Offers an upgrade from the user's current monthly or yearly plan to the matching tutoring plan,
 * with prices shown in a Xamarin.Forms view hosted in this activity. Init builds UpgradeTutorForm
 * and converts it to a native view. OnResume creates BillingHelper once, attaches its handlers and
 * requests plans unless NoRefresh is set. The plans handler feeds LoadPrices, which fills in the
 * form. The form's tutoring button runs UpgradeToTutoring, which calls the server and then starts
 * a purchase whose completion finishes the activity.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Media;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Support.V4.Util;
using Android.Support.Design.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Plugin.InAppBilling.Abstractions;
using com.amazon.device.iap.cpt;

using Newtonsoft.Json;
using ZalleTo.Droid.Classes;
using Xam.Plugin.WebView.Droid;

namespace ZalleTo.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin.Overlay")]
    public class UpgradeTutorActivity : DrawerActivity
    {
        /// <summary>
        /// Plans returned by BillingHelper; LoadPrices reads them, and UpgradeToTutoring searches
        /// them for the product to buy.
        /// </summary>
        private System.Collections.Generic.IEnumerable<InAppBillingProduct> subscriptions;  // Android and iOS
        private RequestOutput amazonRO;                                                     // Amazon

        #region Price strings

        // #individual price strings, these keep access to the currency format
        private string strMonthlyPrice;
        private string strYearlyPrice;

        // #calculated price variables
        private decimal monthlyPrice;
        private decimal yearlyPrice;
        private decimal yearlyDiscount;

        #endregion

        /// <summary>
        /// Set by any activity result, so the next OnResume skips reloading plans after the user
        /// returns from another activity.
        /// </summary>
        bool NoRefresh = false;
        /// <summary>
        /// Set when request code 2 returns Ok for a user without a subscription; OnResume then
        /// shows the registered-successfully snackbar.
        /// </summary>
        bool JustSignedIn = false;
        private BillingHelper billingHelper;
        private IAmazonIapV2 amazonIAP;

        public const int activityId = 25;

        public UpgradeTutorActivity() { }

        #region Events

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // While subscribed, HandleError marks every unhandled Android exception as handled.
            // OnDestroy removes the hook so the static event does not keep this activity alive.
            AndroidEnvironment.UnhandledExceptionRaiser += HandleError;
            Init();
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            NoRefresh = true;

            // A returning user who already has a subscription has nothing to upgrade, so the
            // activity closes before billing sees the result.
            if (requestCode == 2)
            {
                if (resultCode == Result.Ok)
                {
                    UserStateDTO user = UserStateDTO.getLocal();
                    if (user.hasSubscription())
                    {
                        Finish();
                        return;
                    }
                    else
                    {
                        JustSignedIn = true;
                    }
                }
            }

            base.OnActivityResult(requestCode, resultCode, data);

            // The in-app billing plugin needs the activity result to complete its purchase flow.
            Plugin.InAppBilling.InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);
        }

        protected override void OnStop()
        {
            // billingHelper is created only in OnResume, so the null check covers a stop before
            // the first resume.
            if (billingHelper != null)
            {
                billingHelper.Disconnect();
            }

            base.OnStop();
        }

        protected override void OnDestroy()
        {
            AndroidEnvironment.UnhandledExceptionRaiser -= HandleError;
            base.OnDestroy();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Created once and reused across resumes, so the handlers are attached only once and
            // don't fire twice.
            if (billingHelper == null)
            {
                billingHelper = new BillingHelper();
                AttachBillingHandlers();
            }

            RunOnUiThread(() =>
            {
                if (JustSignedIn)
                {
                    Snackbar.Make(clSnackbar, Resource.String.AccountRegisteredSuccessfully, Snackbar.LengthLong)
                        .SetAction(GetString(Resource.String.OK), (View) =>
                        {
                        })
                        .Show();
                }
            });

            // The snackbar above is still posted before this early return.
            if (NoRefresh)
            {
                return;
            }

            // make API call to get pricing in android/ios
            
            if (DataSvcHelper.IsConnected())
            {
                ShowLoading();
                // Plans arrive through OnGetSubscriptionPlans, which calls LoadPrices; LoadPrices
                // hides the loading indicator shown here.
                billingHelper.TryDo(BillingHelper.BillingAction.Plans);
            }
            else
            {
                AlertDialog.Builder builder1 = new AlertDialog.Builder(this);
                builder1.SetMessage(this.GetString(Resource.String.NoInternetConnection));
                // Without a connection, the dialog's only button closes the activity with
                // Canceled.
                builder1.SetPositiveButton("OK", (a, b) =>
                {
                    SetResult(Result.Canceled);
                    Finish();
                });

                builder1.Show();
            }
        }

        protected void AttachBillingHandlers()
        {
            billingHelper.OnGetSubscriptionPlans += (subs) => {
                subscriptions = subs;
                // A null or empty plan list leaves the form's prices untouched.
                if (subscriptions != null && subscriptions.Count() > 0)
                {
                    LoadPrices();
                }
            };

            billingHelper.OnProductPurchased += (purchase) => {
                Config.Set("Subscribed", "true");
                // The Subscribed flag is written at once; the logging and Finish run on a
                // background task.
                Task.Run(async () => {
                    string productId = purchase.ProductId;
                    string purchaseToken = purchase.PurchaseToken;

                    new FBLogger(this).LogPurchase();
                    Globals.LogMessage("ZalleTo.Droid.UpgradeActivity.OnProductPurchased", string.Format("Attempt to purchase {0} has succeeded: {1}", productId, purchaseToken));
                    Finish();
                });
            };

            billingHelper.OnError += (messageId) => {
                // Message ids of zero or below are ignored.
                if (messageId > 0)
                {
                    ShowError(messageId);
                }
            };
        }

        #endregion Events

        #region Init

        Android.Views.View imported_stub;
        UpgradeTutorForm xform;

        protected override void Init()
        {
            SetupDialog();

            FormsWebViewRenderer.Initialize();

            base.Init();

            UpdateDrawerToBackButton();

            // Screen size in dp, with 100 dp added to the height. On tablets, the width is
            // replaced by the fixed dialog width for both the form and its bounds rectangle.
            int formWidth = (int)LayoutHelper.ConvertPixelsToDp(Resources.DisplayMetrics.WidthPixels);
            int formHeight = (int)LayoutHelper.ConvertPixelsToDp(Resources.DisplayMetrics.HeightPixels) + 100;

            xform = new UpgradeTutorForm(isAndroid: true, isIpad: false, screenWidth: LayoutHelper.isTablet() ? LayoutHelper.dialogWidth : formWidth, screenHeight: formHeight);

            var viewStub = FindViewById<ViewStub>(Resource.Id.stubCreateAccount);

            viewStub.LayoutResource = Resource.Layout.include_upgrade_with_tutor;
            imported_stub = viewStub.Inflate();

            Rectangle rect = new Rectangle(0, 0, formWidth, formHeight);
            if(LayoutHelper.isTablet())
            {
                rect.Width = LayoutHelper.dialogWidth;
            }

            var fl_content = (LinearLayout)FindViewById(Resource.Id.fl_content);
            // Lays out the Forms page inside rect and returns a native view group, which is added
            // to fl_content below.
            ViewGroup view = XForms.ConvertFormsToNative(xform, rect, Resources.DisplayMetrics.Density);

            xform.AddTutorHandler += (a, b) =>
            {
                UpgradeToTutoring(UserStateDTO.getLocal());
            };

            xform.NoThanksHandler += (a, b) =>
            {
                SetResult(Result.Canceled);
                Finish();
            };

            fl_content.AddView(view);

            SetDialogSize();
        }

        protected void UpgradeToTutoring(UserStateDTO userState)
        {
            ShowLoading();

            // The server call comes first. Only a Success status lets the purchase start;
            // otherwise the already-upgraded alert is shown.
            var apiClient = new ApiClient(ApiClient.Service.Api, ApiClient.Endpoint.CancelGoogleSubscriptionFromApp, new { userId = userState.subscriptionId, subscriberId = userState.userId });
            BaseResponse response = JsonConvert.DeserializeObject<BaseResponse>(apiClient.Invoke());

            HideLoading();

            if (response.status != ResponseStatuses.Success)
            {
                RunOnUiThread(() =>
                {
                    UtilityHelper.AlertDialog(this, GetString(Resource.String.AlreadyUpgraded));
                });

                return;
            }

            // The tutoring product follows the current plan: Monthly picks monthly_tutoring, and
            // any other type picks yearly_tutoring.
            string newProdId = userState.MWSubscriptionType == SubscriptionTypes.Monthly ? "monthly_tutoring" : "yearly_tutoring";
            InAppBillingProduct prod = subscriptions.Where(s => s.ProductId == newProdId).FirstOrDefault();

            billingHelper.TryDo(BillingHelper.BillingAction.Purchase, prod);
        }

        private void HandleError(object sender, RaiseThrowableEventArgs e)
        {
            e.Handled = true;
        }

        protected void ShowError(int messageId)
        {
            if (messageId > 0)
            {
                UtilityHelper.AlertDialog(this, GetString(messageId));
            }
        }

        protected void LoadPrices()
        {
            // Fallback prices in micros, millionths of the currency unit, so 9,990,000 is 9.99
            // USD. They stay in use for any product the store list doesn't replace and feed the
            // price difference below.
            InAppBillingProduct monthly = new InAppBillingProduct() { MicrosPrice = 9990000L, CurrencyCode = "USD" };
            InAppBillingProduct monthlyTutoring = new InAppBillingProduct() { MicrosPrice = 39990000L, CurrencyCode = "USD" };
            InAppBillingProduct annual = new InAppBillingProduct() { MicrosPrice = 39990000L, CurrencyCode = "USD" };
            InAppBillingProduct annualTutoring = new InAppBillingProduct() { MicrosPrice = 149990000L, CurrencyCode = "USD" };

            foreach (InAppBillingProduct subscription in subscriptions)
            {
                try
                {
                    // A reserved Purchased entry sets fixed form prices and breaks out of the
                    // loop, so products after it in the list are not read.
                    if (subscription.ProductId == ReservedProductId.Purchased)
                    {
                       
                        xform.MonthlyPrice = 19.99M;
                        xform.MonthlyTutorPrice = 39.99M;
                        xform.AnnualPrice = 79.99M;
                        xform.AnnualTutorPrice = 149.99M;

                        break;
                    }
                    else if (subscription.ProductId == "monthlysteps")
                    {
                        monthly = subscription;
                        xform.MonthlyPrice = BillingHelper.GetPrice(subscription);
                    }
                    else if (subscription.ProductId == "monthly_tutoring")
                    {
                        monthlyTutoring = subscription;
                        xform.MonthlyTutorPrice = BillingHelper.GetPrice(subscription);
                    }
                    else if (subscription.ProductId == "yearlysteps")
                    {
                        annual = subscription;
                        xform.AnnualPrice = BillingHelper.GetPrice(subscription);
                    }
                    else if (subscription.ProductId == "yearly_tutoring")
                    {
                        annualTutoring = subscription;
                        xform.AnnualTutorPrice = BillingHelper.GetPrice(subscription);
                    }
                }
                catch (FormatException e)
                {
                    Globals.LogException("ZalleTo.Droid.UpgradeWithTutorActivity.LoadPrices", e);
                }
            }

            UserStateDTO userState = UserStateDTO.getLocal();

            // Example: a Monthly user with only the fallbacks compares monthly at 9,990,000 with
            // monthlyTutoring at 39,990,000 micros, that is 9.99 against 39.99 USD.
            InAppBillingProduct previous = userState.MWSubscriptionType == SubscriptionTypes.Monthly ? monthly : annual;
            InAppBillingProduct current = userState.MWSubscriptionType == SubscriptionTypes.Monthly ? monthlyTutoring : annualTutoring;

            xform.AdditionalTutoringPrice = BillingHelper.FormatPriceDifference(previous, current);
            xform.NewTutoringPrice = BillingHelper.FormatPrice(current, 1);

            // The currency comes from the monthly product and the price from the chosen tutoring
            // product; both are stored even when fallbacks were used.
            Config.Set("Purchase_Currency", monthly.CurrencyCode);
            Config.Set("Purchase_Price", BillingHelper.GetPrice(current).ToString());

            // SetPrices is marshalled to the UI thread because LoadPrices is reached from the
            // billing handler.
            RunOnUiThread(() =>
            {
                xform.SetPrices();
            });

            HideLoading();
        }

        #endregion Init
    }
}
