/*
 * Subscription screen that asks the store for plans through BillingHelper, shows their prices in a
 * Xamarin.Forms UpgradeForm embedded in the native layout, and starts a purchase when the form's
 * upgrade event fires. OnCreate reads an optional JSON viewStepsData extra, then Init builds the
 * form and wires its learn-more, upgrade and ad handlers. OnResume creates the billing helper when
 * it is missing and requests plans unless an activity result has already arrived. The plans
 * callback fills in prices through LoadPrices, and a completed purchase sets Config "Subscribed",
 * opens account creation for anonymous subscribers and finishes. A survey dialog fragment in the
 * same file reports a typed comment or a cancel through its events.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;

using com.amazon.device.iap.cpt;

using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;

using Newtonsoft.Json;

using Xamarin.Forms.Platform.Android;

using ZalleTo;

using Android.Runtime;
using V4App = Android.Support.V4.App;

namespace ZalleTo.Droid {
	[Activity (Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme="@style/Theme.Syvilin.Overlay")]
	public class UpgradeActivity : DrawerActivity 
	{
		public const int activityId = 7;

		View imported_stub;

		UpgradeForm xform;

		/// <summary>
		/// Plans reported by the store, null until the plans callback runs; LoadPrices and both
		/// purchase paths look products up in it by id.
		/// </summary>
		IEnumerable<InAppBillingProduct> subscriptions;
		IAmazonIapV2 amazonIAP;
        RequestOutput amazonRO;

		String strMonthlyPrice;
		String strYearlyPrice;
		decimal monthlyPrice;
		decimal yearlyPrice;
		decimal yearlyDiscount;

		/// <summary>
		/// Set by OnActivityResult and not cleared in this class, so after any result returns,
		/// OnResume no longer shows loading or re-queries plans.
		/// </summary>
		Boolean NoRefresh;
		/// <summary>
		/// Set when request code 2 returns OK for an account without a subscription; OnResume then
		/// shows the already-signed-in snackbar.
		/// </summary>
		Boolean JustSignedIn;

        /// <summary>
        /// Created in OnResume when null and disconnected in OnStop; handlers are attached right
        /// after creation.
        /// </summary>
        BillingHelper billingHelper;
		/// <summary>
		/// Taken from the adSteps flag in the viewStepsData JSON and handed to the form as
		/// adAllowed.
		/// </summary>
		Boolean ViewAdAllowed;
		/// <summary>
		/// Raw JSON from the launching intent; it is forwarded to CreateAccountActivity after a
		/// purchase and stored in Config before an ad is shown.
		/// </summary>
		string ViewStepsData;

		public UpgradeActivity () : base()
		{
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
			base.OnCreate(savedInstanceState);

			// Marks every unhandled Android exception as handled, so a failure anywhere while this
			// screen is alive does not end the process. The handler is removed on destroy.
			AndroidEnvironment.UnhandledExceptionRaiser += HandleError;

			// The null-conditional chain leaves this null when the intent has no extras, which
			// skips the parse below.
			ViewStepsData = Intent?.Extras?.GetString("viewStepsData");

			if (!string.IsNullOrEmpty(ViewStepsData))
            {
				var dto = Newtonsoft.Json.JsonConvert.DeserializeObject<ViewStepsData>(ViewStepsData);
				ViewAdAllowed = dto.adSteps;
            }

			// Init must run after the extra is parsed, because the form receives ViewAdAllowed
			// only when it is constructed.
			Init();
		}

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
			// Any returning result, including billing ones, suppresses the plan refresh in the
			// following OnResume.
			NoRefresh = true;

			if (requestCode == 2 && resultCode == Result.Ok)
            {
				var userState = UserStateDTO.getLocal();
				if (userState.hasSubscription())
                {
					// user already signed into an account with an active subscription - redirect to home screen
					this.Finish();
                    // This early return skips both the base handler and the billing plugin's
                    // result handling.
                    return;
                }
				else
                {
					JustSignedIn = true;
                }
			}

			base.OnActivityResult(requestCode, resultCode, data);
			// Forwards every other result to the billing plugin as well as the base class.
			InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);
		}

        protected override void OnStop()
        {
            // Dispose of the Billing Client
            if (billingHelper != null)
            {
                // The helper is disconnected but kept, so OnResume's null check does not create a
                // new one.
                billingHelper.Disconnect();
            }

            base.OnStop();
        }

        protected override void OnDestroy()
        {
            // Removes the handler added in OnCreate so it does not stay attached after this
            // activity is destroyed.
            AndroidEnvironment.UnhandledExceptionRaiser -= HandleError;
            base.OnDestroy();
        }

        protected override void OnResume()
		{
			base.OnResume();

			if (billingHelper == null)
            {
				// billing client may have been disconnected when the activity went out of focus (eg.: login)

				billingHelper = new BillingHelper();
                AttachBillingHandlers();
            }

			// The snackbar is built on the UI thread and anchored to clSnackbar.
			RunOnUiThread(() =>
			{
				if (JustSignedIn)
				{
					var snack = Snackbar.Make(clSnackbar, Resource.String.snack_login_already_signed, Snackbar.LengthLong)
					.SetAction(GetString(Resource.String.snack_button_dismiss), (View) => { });

					snack.Show();
				}
			});

			// After an activity result, the screen keeps whatever prices it already shows.
			if (NoRefresh)
			{
				return;
			}

			if (DataSvcHelper.IsConnected())
			{
				ShowLoading();

                // query google for subscription plans
                billingHelper.TryDo(BillingHelper.BillingAction.Plans, null);
            }
            else
            {
                // When offline, the only way out is OK, which returns Canceled and closes the
                // screen.
                Android.App.AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetMessage(GetString(Resource.String.no_connectivity));
                builder.SetPositiveButton("OK", delegate
                {
                    SetResult(Result.Canceled, null);
                    this.Finish();
                });
                builder.Show();
            }
		}
		
		#region billing handlers

        /// <summary>
        /// Each call adds another set of subscribers, so it should run once per BillingHelper
        /// instance, as OnResume does.
        /// </summary>
        protected void AttachBillingHandlers()
        {
            billingHelper.OnGetSubscriptionPlans += (subs) =>
            {
                subscriptions = subs;

                // With a null or empty list, LoadPrices is skipped, so the loading indicator shown
                // in OnResume is not hidden here.
                if (subscriptions != null && subscriptions.Count() > 0)
                {
                    LoadPrices();
                }
            };

            billingHelper.OnProductPurchased += (purchase) =>
            {
                Config.Set("Subscribed", "true");

                string productId = purchase.ProductId;
                string transactionId = purchase.PurchaseToken;

                FBLogger fbLogger = new FBLogger(this);
                fbLogger.LogPurchase();

                Globals.LogMessage("ZalleTo.Droid.UpgradeActivity.OnProductPurchased", "Attempt to purchase " + productId + " has succeeded: " + transactionId);

                // Anonymous subscribers go to CreateAccountActivity, carrying viewStepsData when
                // present or showAccount=true otherwise; this activity finishes in every case.
                if(UserStateDTO.getLocal().isAnonymousSubscriber())
                {
                    var intent = new Intent(this, typeof(CreateAccountActivity));
                    if (!string.IsNullOrEmpty(ViewStepsData))
                    {
                        intent.PutExtra("viewStepsData", ViewStepsData);
                    }
                    else
                    {
                        intent.PutExtra("showAccount", true);
                    }
                    StartActivity(intent);
                }

                Finish();
            };

            billingHelper.OnError += (messageId) =>
            {
                HideLoading();

                // An id of zero or less only hides loading, with no dialog.
                if (messageId > 0)
                    ShowError(messageId);
            };
        }

		/// <summary>
		/// Order matters: dialog setup runs before base.Init, and the form is built with sizes in
		/// dp before being converted into a native view of the same bounds and added to the
		/// inflated body layout.
		/// </summary>
		protected override void Init()
        {
			SetupDialog();

			base.Init();

			UpdateDrawerToBackButton();

			// figure out screen real estate for main content view
			var displayWidth = (int)LayoutHelper.ConvertPixelsToDp(Resources.DisplayMetrics.WidthPixels);
			var displayHeight = (int)LayoutHelper.ConvertPixelsToDp(Resources.DisplayMetrics.HeightPixels) + 150;

			// On tablets the form width is LayoutHelper.dialogWidth, and the rectangle below uses
			// the same width so the converted view and the form agree.
			xform = new UpgradeForm(isAndroid: true, screenWidth: LayoutHelper.isTablet() ? LayoutHelper.dialogWidth : displayWidth,
				screenHeight: displayHeight, isIPhoneX: false, adAllowed: ViewAdAllowed);

            var stub = FindViewById<ViewStub>(Resource.Id.view_stub);
            stub.LayoutResource = Resource.Layout.layout_body_upgrade;
            imported_stub = stub.Inflate();

			// content view (i.e. xamarin forms stuff)
			Xamarin.Forms.Rectangle rectangle = new Xamarin.Forms.Rectangle(0, 0, displayWidth, displayHeight);

			if (LayoutHelper.isTablet())
			{
				rectangle.Width = LayoutHelper.dialogWidth;
			}

			var formLayout = (LinearLayout) FindViewById(Resource.Id.upgradeLayout);
            var currentPage = XForms.ConvertFormsToNative(xform, rectangle, Resources.DisplayMetrics.Density);

			// learn more dialog handler
			xform.learnMoreHandler += (sender, args) =>
			{
				LearnMoreTutoringDialogFragment LearnMoreDialog = new LearnMoreTutoringDialogFragment();
                LearnMoreDialog.Show(SupportFragmentManager, "LearnMoreTutoringDialogFragment");
			};

			// upgrade handler
			xform.upgradeHandler += (sender, args) =>
			{
				String prodId = "";
				UserStateDTO userState = UserStateDTO.getLocal();

				ShowLoading();

				// An existing subscriber goes through UpgradeToTutoring; anyone else buys the
				// monthly or yearly plan chosen by the radio buttons, with the matching price
				// stored as Purchase_Price.
				if (userState.isSubscribed)
				{
					// existing subscriber ugrading to a live tutoring plan
					UpgradeToTutoring(userState);
				}
				else
				{
					if (xform.monthlyRadio.isChecked)
					{
						Config.Set("Purchase_Price", xform.MonthlyPrice.ToString());
						prodId = "monthlysteps";
					}
					else {
						Config.Set("Purchase_Price", xform.AnnualPrice.ToString());
						prodId = "yearlysteps";
					}

					// FirstOrDefault yields null when the store returned no plan with this id, and
					// that null is passed on to TryDo unchanged.
					InAppBillingProduct selectedProduct = subscriptions.Where(s => s.ProductId == prodId).FirstOrDefault();

					// new user - subscribe without live tutoring
					billingHelper.TryDo(BillingHelper.BillingAction.Purchase, selectedProduct);
				}

			};

			//ad handler
			xform.adViewHandler += (sender, args) =>
			{
				//if the ad wasn't loaded then load another ad for next time
				if (AdHelper.Error || !AdHelper.RewardedAd.IsLoaded)
				{
					// Preloads a fresh ad and shows an error dialog instead of playing this one.
					AdHelper.LoadRewardedAd();

					RunOnUiThread(() =>
					{
						V4App.DialogFragment dialogFragment = new ErrorDialogFragment(Resources.GetString(Resource.String.advertisement_problem), false, "");
						dialogFragment.Show(SupportFragmentManager, "AdErrorFragment");
					});
				}
				else
				{
					// The steps data is stored in Config before AdHelper.ShowForSteps takes over
					// the screen.
					Config.Set("viewStepsData", ViewStepsData);

					AdHelper.ShowForSteps(this);
				}
			};

			formLayout.AddView(currentPage);

			SetDialogSize(0);
		}

		/// <summary>
		/// Calls the Syvilin API to cancel the current Google subscription and, only on a Success
		/// status, buys the tutoring plan that matches the old plan. A MonthlySubscription type
		/// maps to "monthly_tutoring" and any other type to "yearly_tutoring".
		/// </summary>
		protected void UpgradeToTutoring(UserStateDTO userState)
        {
			ShowLoading();

			var apiAct = new ApiClient(ApiClient.Service.Syvilin, ApiClient.Endpoint.CancelGoogleSubscriptionFromApp, new { userState.subscriptionId, userState.userId });

			// Invoke returns the response string directly, so this method waits for the API reply
			// before going on.
			string response = apiAct.Invoke(true);

			var baseResponse = JsonConvert.DeserializeObject<BaseResponse>(response);

			// Loading is hidden before the status check, so both the error alert and the purchase
			// flow start without a spinner.
			HideLoading();

			if (baseResponse.status != ResponseStatuses.Success)
            {
                RunOnUiThread(() =>
                {
                    // On failure the purchase is not attempted, and the alert is posted to the UI
                    // thread.
                    UtilityHelper.AlertDialog(this, GetString(Resource.String.GENERIC_ERROR_MESSAGE));
                });

                return;
            }
            
            var newProdId = userState.MWSubscriptionType == SubscriptionTypes.MonthlySubscription ? "monthly_tutoring" : "yearly_tutoring";
            InAppBillingProduct selectedProduct = subscriptions.Where(s => s.ProductId == newProdId).FirstOrDefault();
            
            billingHelper.TryDo(BillingHelper.BillingAction.Purchase, selectedProduct);
		}

		#endregion
		
		#region error handlers

		private void HandleError (object sender, RaiseThrowableEventArgs e)
		{
			e.Handled = true;
		}
		
		/// <summary>
		/// Ignores non-positive ids, matching the check in the OnError handler.
		/// </summary>
		protected void ShowError(int messageId)
		{
			if (messageId > 0)
				UtilityHelper.AlertDialog(this, GetString(messageId));
		}
		
		#endregion

		#region v4 territory

		/// <summary>
		/// google play localized subcription prices
		/// </summary>
		protected void LoadPrices()
        {
			// Fallback prices in micro-units, used when the store omits a product: for example,
			// 9990000 micros is 9.99 USD.
			InAppBillingProduct updatedMonthly = new InAppBillingProduct() { MicrosPrice = 9990000, CurrencyCode = "USD" };
			InAppBillingProduct updatedMonthlyTutor = new InAppBillingProduct() { MicrosPrice = 39990000, CurrencyCode = "USD" };
			InAppBillingProduct updatedYearly = new InAppBillingProduct() { MicrosPrice = 39990000, CurrencyCode = "USD" };
			InAppBillingProduct updatedYearlyTutor = new InAppBillingProduct() { MicrosPrice = 149990000, CurrencyCode = "USD" };

			// Unknown product ids are ignored, and a later item with the same id replaces an
			// earlier one.
			foreach (var item in subscriptions)
            {
                try
                {
                    switch (item.ProductId)
                    {
                        case "monthlysteps":
                            updatedMonthly = item;

                            break;

                        case "monthly_tutoring":
                            updatedMonthlyTutor = item;

                            break;

                        case "yearlysteps":
                            updatedYearly = item;

                            break;

                        case "yearly_tutoring":
                            updatedYearlyTutor = item;

                            break;
                    }
                }
                catch (FormatException e)
                {
                    Globals.LogException("ZalleTo.Droid.UpgradeWithTutorActivity.LoadPrices", e);
                }
            }

            xform.MonthlyPrice = BillingHelper.GetPrice(updatedMonthly);
            xform.MonthlyLocalizedPrice = BillingHelper.FormatPrice(updatedMonthly);

            xform.MonthlyTutorPrice = BillingHelper.GetPrice(updatedMonthlyTutor);
            xform.MonthlyTutorLocalizedPrice = BillingHelper.FormatPrice(updatedMonthlyTutor);

            xform.AnnualPrice = BillingHelper.GetPrice(updatedYearly);
            xform.AnnualLocalizedPrice = BillingHelper.FormatPrice(updatedYearly);
            xform.AnnualByMonthLocalizedPrice = BillingHelper.FormatPrice(updatedYearly, 12);

            xform.AnnualTutorPrice = BillingHelper.GetPrice(updatedYearlyTutor);
            xform.AnnualTutorLocalizedPrice = BillingHelper.FormatPrice(updatedYearlyTutor);

            // The currency recorded for purchases comes from the monthly plan only.
            Config.Set("Purchase_Currency", updatedMonthly.CurrencyCode);

            // The form update is posted to the UI thread, and HideLoading then ends the spinner
            // started in OnResume.
            RunOnUiThread(() =>
			{
				xform.SetPrices(true);
            });

			HideLoading();
		}

		/// <summary>
		/// Reports Ok to the caller before closing.
		/// </summary>
		protected void EndActivity()
		{
			SetResult(Result.Ok, null);
			Finish();
		}

		#endregion
	}

	/// <summary>
	/// Dialog that shows a survey question parsed from JSON. Submit requires a non-blank comment
	/// and then raises OnSurveyDone with the response and survey ids; cancelling raises
	/// OnSurveyCancel with the same ids.
	/// </summary>
	public class SurveyDetailDialogFragment : MWDialogFragment
    {
		public const int activityId = 21;

		protected LinearLayout layForm;
		protected TextView question;
		protected EditText comment;
		protected Button submit;

		public delegate void SurveyDoneEventHandler(int responseId, int surveyId, string comments);
		public delegate void SurveyCancelEventHandler(int responseId, int surveyId);

		public event SurveyDoneEventHandler OnSurveyDone;
		public event SurveyCancelEventHandler OnSurveyCancel;

		protected Boolean isActive;

		protected SurveyDetailDTO dto = new SurveyDetailDTO();

		public SurveyDetailDialogFragment(string data) : base()
        {
			try
			{
				// Invalid JSON is swallowed, keeping the default SurveyDetailDTO so the dialog can
				// still be built.
				dto = JsonConvert.DeserializeObject<SurveyDetailDTO>(data);
			}
			catch (Exception) { }
        }

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			
			View dialogLayout = ((LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.dialog_survey, null);

			// Touches anywhere on the layout go to KeyboardHideListener.
			dialogLayout.SetOnTouchListener(new KeyboardHideListener(Context));

			question = dialogLayout.FindViewById<TextView>(Resource.Id.Question);
			comment = dialogLayout.FindViewById<EditText>(Resource.Id.Comment);
			submit = dialogLayout.FindViewById<Button>(Resource.Id.Submit);

			question.Text = dto.surveyText;

			submit.Click += delegate {
				Submit();
			};

			var builder = new Android.Support.V7.App.AlertDialog.Builder(Activity);
			builder.SetView(dialogLayout);
			return builder.Create();
		}

		public void Submit()
        {
			if (string.IsNullOrWhiteSpace(comment.Text))
            {
				V4App.DialogFragment dialogFragment = new ErrorDialogFragment(GetString(Resource.String.survey_empty_message), false, "");
				// The error dialog uses ProblemActivity's fragment manager, so this fragment must
				// be hosted by a ProblemActivity.
				dialogFragment.Show(((ProblemActivity)Context).SupportFragmentManager, "ErrorDialogFragment");
				return;
            }

			// Listeners receive the comment before the dialog is dismissed; with no subscribers,
			// the call is skipped.
			OnSurveyDone?.Invoke(dto.responseId, dto.surveyId, comment.Text);
			Dismiss();
        }

		public override void OnCancel(IDialogInterface dialog)
        {
			// Cancelling reports only the ids, with no comment, before the base cancel handling
			// runs.
			OnSurveyCancel?.Invoke(dto.responseId, dto.surveyId);
			base.OnCancel(dialog);
		}
	}
}
