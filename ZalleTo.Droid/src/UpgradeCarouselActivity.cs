/*
 * Runs the upgrade screen as a dialog-styled activity. It embeds a Xamarin.Forms view, asks the
 * billing helper for subscription plans on resume, shows monthly and yearly prices with the yearly
 * saving, and starts a purchase of the plan the user picks. A completed Google Play purchase is
 * checked through IAP.validateGoogleReceipt before the activity ends with an OK result. Amazon
 * callbacks fill prices, record a successful Amazon subscription locally and through
 * API.subscribeApps, and report fulfillment. Flags set in OnActivityResult change what the next
 * OnResume does, and prices loaded by LoadPrices or LoadAmazonPrices feed DrawPriceUI and
 * Purchase.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Analytics;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Newtonsoft.Json;
using Xamarin;
using Xamarin.Forms;
using ZalleTo;
using Android.Support.Design.Widget;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using com.amazon.device.iap.cpt;

namespace ZalleTo.Droid
{
	
	[Activity(Label = "@string/app_name", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Icon = "@drawable/syvilin_icon_chat_rounded", Theme = "@style/Theme.Syvilin.Overlay")]
    public class UpgradeCarouselActivity : DrawerActivity
	{
		public const int activityId = 7;
		private const string MonthlyTestPrice = "$0.98";
		private const string monthlyCode = "monthly";
		new private const string amazonPrefix = "com.galmevex.syvilin.amazon.";

		/// <summary>
		/// Plans returned by the billing helper in OnResume. LoadPrices runs only when this holds
		/// at least one item, and Purchase searches it by product id.
		/// </summary>
		private List<InAppBillingProduct> products;
		private RequestOutput amazonRO;
		/// <summary>
		/// The string prices keep the store's own formatting for display. The decimal prices hold
		/// the numeric part, which is used for the saving and passed to purchase validation.
		/// </summary>
		private string strMonthlyPrice;
		private string strYearlyPrice;
		private decimal monthlyPrice;
		private decimal yearlyPrice;
		private decimal yearlyDiscount;

		private Android.Widget.Button btnUpgrade;
		private Android.Widget.Button radioMonthly;
		private Android.Widget.Button radioYearly;
		private Android.Widget.Button savePercent;

		private BillingHelper billingHelper;
		private IAmazonIapV2 amazonIAP;
		private Android.Views.View imported_stub;
		private UpgradeCarouselForm xform;
		/// <summary>
		/// Any activity result sets NoRefresh, so the following OnResume skips reloading prices;
		/// nothing in this class clears it. JustSignedIn makes OnResume show the success snackbar.
		/// </summary>
		private bool NoRefresh;
		private bool JustSignedIn;

		private string yearlyCode = "yearly";
		private bool MonthlySubscription = true;

		protected override void OnCreate(Bundle savedInstanceState) 
		{
			base.OnCreate(savedInstanceState);

			// This is registered here and removed in OnDestroy, so HandleError swallows unhandled
			// Android exceptions only while this activity exists.
			AndroidEnvironment.UnhandledExceptionRaiser += HandleError;

			Init();
		}

		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) 
		{
			NoRefresh = true;

			// For request code 2 with an OK result, the locally stored user state decides whether
			// the screen is still needed. A user who already has a subscription closes it at once.
			if (requestCode == 2) 
			{
				if (resultCode == Result.Ok) 
				{
					UserStateDTO userState = UserStateDTO.getLocal ();
					if (userState.hasSubscription ()) {
						Finish ();
						return;
					} else {
						JustSignedIn = true;
					}
				}
			} else {
				try
				{
					// Any other request code goes to the billing plugin so it can finish its
					// purchase flow. A null reference thrown there is logged instead of
					// propagating.
					InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);
				}
				catch (NullReferenceException nre)
				{
					Globals.LogException("ZalleTo.Droid.UpgradeActivity.OnActivityResult", nre);
				}
			}

			base.OnActivityResult(requestCode, resultCode, data);
		}

		protected override void OnStop()
		{
			if (billingHelper != null) {
				// This only disconnects. The instance stays assigned, so OnResume reuses it
				// instead of creating a new one.
				billingHelper.Disconnect ();
			}

			base.OnStop ();
		}

		protected override void OnDestroy()
		{
			AndroidEnvironment.UnhandledExceptionRaiser -= HandleError;

			base.OnDestroy ();
		}

		protected override void OnResume()
		{
			base.OnResume ();

			if (billingHelper == null) {
				billingHelper = new BillingHelper ();
			}

			// The TryAgain action has an empty handler, so tapping it only dismisses the snackbar.
			RunOnUiThread (delegate {
				if (JustSignedIn) {
					Snackbar.Make (clSnackbar, Resource.String.UpgradeSuccess, Snackbar.LengthLong)
						.SetAction (GetString (Resource.String.TryAgain), (View) => {})
						.Show ();
				}
			});

			// After returning from any activity result, the prices already shown are kept and no
			// new plan request is made.
			if (NoRefresh) {
				return;
			}

			if (DataSvcHelper.IsConnected ()) {
				ShowLoading ();

				// A null or empty plan list leaves the loading indicator and the prices as they
				// were, because LoadPrices runs only for a non-empty list.
				billingHelper.OnGetSubscriptionPlans += delegate(IEnumerable<InAppBillingProduct> p) {
					products = p?.ToList();

					if (products != null && products.Count > 0) {

						LoadPrices ();
					}
				};

				// The plans handler above is attached before this request so the result reaches
				// it.
				billingHelper.TryDo (BillingHelper.BillingAction.Plans, null);

			} else {
				// Without a connection no prices can be loaded, so the user can only dismiss the
				// screen and the caller receives Canceled.
				Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder (this);
				alert.SetMessage (GetString (Resource.String.FailedToConnect));
				alert.SetPositiveButton ("OK", delegate(object a, DialogClickEventArgs b) 
				{
					SetResult (Result.Canceled);
					Finish ();
				});
				alert.Show ();
			}
		}

		/// <summary>
		/// Override of Init.  Injects a Forms element
		/// </summary>
		protected override void Init()
		{
			SetupDialog ();
			base.Init ();
			UpdateDrawerToBackButton ();
			// Form width is in dp. Tablets get the fixed dialog width; otherwise it is the screen
			// width minus 25, so a screen converting to 360 dp gives 335. Height is the full
			// screen height in dp.
			xform = new UpgradeCarouselForm (true, LayoutHelper.isTablet() ? LayoutHelper.dialogWidth : (int)LayoutHelper.ConvertPixelsToDp(this.Resources.DisplayMetrics.WidthPixels) - 25, (int)LayoutHelper.ConvertPixelsToDp(this.Resources.DisplayMetrics.HeightPixels));

			//Grab the stub
			ViewStub stub = FindViewById<ViewStub>(Resource.Id.forms_stub);
			//Set the layout for the stub
			stub.LayoutResource = Resource.Layout.syvilin_xforms_wrapper;
			// A ViewStub can be inflated only once because it removes itself from the layout, so
			// Init must not run twice on the same view tree.
			imported_stub = stub.Inflate();

			Xamarin.Forms.Rectangle xform_bound = new Xamarin.Forms.Rectangle(0, 0, LayoutHelper.ConvertPixelsToDp(this.Resources.DisplayMetrics.WidthPixels), LayoutHelper.ConvertPixelsToDp(this.Resources.DisplayMetrics.HeightPixels));

			if (LayoutHelper.isTablet()) 
			{
				// On tablets the native bounds are narrowed to the dialog width, matching the
				// width given to the form above.
				xform_bound.Width = LayoutHelper.dialogWidth;
			}
				
			var ll = (LinearLayout) this.FindViewById (Resource.Id.ll);

			Android.Views.View v_xform = XForms.ConvertFormsToNative (xform.Children[0].Content, xform_bound, this.Resources.DisplayMetrics.Density);

			// Pressing upgrade buys the monthly or yearly plan by its product code. The parsed
			// price is passed along so purchase validation receives the matching amount.
			xform.upgradeHandler += delegate(object sender, EventArgs e) {

				string prod_id = monthlyCode;
				string product_id = yearlyCode;
				var pop = new SkuInput();

				if (xform.monthSelected) {
					Purchase(prod_id, monthlyPrice);

				} else {
					Purchase(product_id, yearlyPrice);
				}
			};

			ll.AddView (v_xform);
			RequestedOrientation = LayoutHelper.GetOrientationForLock();
			SetDialogSize(0);
		}

		/// <summary>
		/// Ends the Activity with RESULT_OK as its return code
		///	That will alert ParentActivity to call AttemptSubmit again.
		/// </summary>
		protected void EndActivity()
		{
			// The OK result tells the calling activity that the upgrade finished.
			SetResult (Result.Ok);
			Finish ();
		}

		/// <summary>
		/// Load the prices from the products returned by the billing inventory.
		/// </summary>
		protected void LoadPrices()
		{
			// extract prices from the response
			foreach ( var p in products ) {
				// Each product is parsed on its own. A price text that does not parse, such as one
				// with two dots, resets both numeric prices to 0, but later products in the loop
				// can still set them again.
				try
				{
					// The static test product fills both strings: the monthly side gets the fixed
					// test price and the yearly side gets the test product's own price.
					if(p.ProductId == "android.test.purchased")
					{
						strMonthlyPrice = MonthlyTestPrice;
						strYearlyPrice = p.LocalizedPrice;
						// Removing every character except digits and dots turns "$4.99" into
						// "4.99" before parsing.
						monthlyPrice = decimal.Parse(Regex.Replace(strMonthlyPrice, "[^\\d.]", ""));
						yearlyPrice = decimal.Parse(Regex.Replace(strYearlyPrice, "[^\\d.]", ""));

					}
					if (p.ProductId == monthlyCode)
                	{
                   		strMonthlyPrice = p.LocalizedPrice;
                    	monthlyPrice = decimal.Parse(Regex.Replace(strMonthlyPrice, "[^\\d.]", ""));
                	}
                	else if (p.ProductId == yearlyCode)
                	{
                    	strYearlyPrice = p.LocalizedPrice;
                    	yearlyPrice = decimal.Parse(Regex.Replace(strYearlyPrice, "[^\\d.]", ""));
                	}
				} catch (FormatException fe) {
					monthlyPrice = 0;
					yearlyPrice = 0;
				}
			}

			// This runs once after all products, even when none matched; DrawPriceUI then returns
			// early if both prices are still 0.
			DrawPriceUI ();
		}

		/// <summary>
		/// Draws the UI to show the prices and percent discount
		/// </summary>
		private void DrawPriceUI()
		{	
			// Both prices being 0 means nothing parsed, so the loading indicator stays up and the
			// labels are left untouched.
			if (monthlyPrice == 0 && yearlyPrice == 0) 
			{
				return;
			}

			string formattedPercent = "";

			try
			{
				// The saving is one minus the yearly price over twelve monthly payments. Monthly 5
				// and yearly 48 give 1 - 48/60 = 0.2, which P0 shows as 20 percent. A monthly
				// price of 0 divides by zero, and the catch turns that into an empty saving text.
				yearlyDiscount = 1 - (yearlyPrice / (monthlyPrice * 12));
				formattedPercent  = GetString(Resource.String.TimeSavePercent).Replace("{PERCENT}", String.Format("{0:P0}", yearlyDiscount));
			} catch (Exception e) {
				formattedPercent = "";
			}

			RunOnUiThread (delegate {
				HideLoading ();

				// If a string price was never set, its label shows only the suffix, because
				// concatenating a null string treats it as empty.
				xform.year.Text = strYearlyPrice + "/" + GetString (Resource.String.year);
				xform.month.Text = strMonthlyPrice + "/" + GetString (Resource.String.month);

				// The saving label is filled only when the monthly price text contains a dollar
				// sign; otherwise it keeps its previous text.
				if (strMonthlyPrice.Contains ("$")) {
					xform.save.Text = formattedPercent;
				}
			});
		}

		/// <summary>
		/// Purchase the specified prodId and amount.
		/// </summary>
		/// <param name='prodId'>
		/// Prod identifier.
		/// </param>
		/// <param name='amount'>
		/// Amount.
		/// </param>
		protected void Purchase(string prodId, decimal amount)
		{
			// If no loaded plan has the requested id, this empty product is what the purchase
			// request receives.
			InAppBillingProduct product = new InAppBillingProduct ();

			foreach(InAppBillingProduct p in products)
			{
				if(p.ProductId == prodId)
				{
					product = p;
					break;
				}
			}

			// Only a receipt accepted by IAP.validateGoogleReceipt ends the activity with OK. A
			// rejected one is logged and the screen stays open. The check runs on a background
			// task because validation is awaited.
			billingHelper.OnProductPurchased += delegate(InAppBillingPurchase purchase) {
				Task.Run (async () => {
					string packagename = PackageName;

					string productid = purchase.ProductId;

					string purchasetoken = purchase.PurchaseToken;
					string orderid = purchase.Id;

					if( await IAP.validateGoogleReceipt(packagename, productid, purchasetoken, orderid, amount) )
					{
						Globals.LogMessage("ZalleTo.Droid.UpgradeActivity.OnProductPurchased", String.Format("Attempt to purchase {0} has succeeded: {1}", productid, purchasetoken));

						EndActivity();
					}
					else
					{
						Globals.LogMessage("ZalleTo.Droid.UpgradeActivity.OnProductPurchased", String.Format("Attempt to purchase {0} has failed: {1}", productid, purchasetoken));
					}
				});
				
			};

			// Known response codes map to fixed messages: 2 and 3 mean no connection, 4 and 5 mean
			// unavailable, and 7 means already upgraded.
			billingHelper.OnError += delegate(int responseCode) {
				int resourceMessageId = 0;

				switch (responseCode) {

				case 2:
				case 3:
					resourceMessageId = Resource.String.FailedToConnect;
					break;

				case 4:
				case 5:
					resourceMessageId = Resource.String.upgrade_error_unavailable;
					break;

				case 7:
					resourceMessageId = Resource.String.upgrade_error_already_upgraded;
					break;

				// BillingHelper.OnError passes the message's string id itself.
				default:
					resourceMessageId = responseCode;
					break;
				}

				// A code that resolves to 0 or less shows nothing.
				if (resourceMessageId > 0) {
					Snackbar.Make (clSnackbar, resourceMessageId, Snackbar.LengthLong)
						.SetAction (GetString (Resource.String.TryAgain), (View) => {})
						.Show ();
				}
				};

			// Both handlers are attached before the purchase starts so its outcome reaches them.
			billingHelper.TryDo (BillingHelper.BillingAction.Purchase, product);
		}

		/// <summary>
		/// Loads the Amazon prices.
		/// </summary>
		/// <param name="products">Products from Amazon</param>
		protected void LoadAmazonPrices(GetProductDataResponse products)
		{
			// Both prices are reset first so a plan missing from this Amazon response cannot leave
			// an older price in the saving calculation.
			monthlyPrice = 0;
			yearlyPrice = 0;

			// extract prices from the response
			foreach ( var p in products.ProductDataMap ) {
				try
				{
					// here we need to determine the prices of the monthlyPrice and the yearlyPrice cost so we can show the savings
					if (p.Key == amazonPrefix + monthlyCode)
					{
						strMonthlyPrice = p.Value.Price;
						monthlyPrice = decimal.Parse(Regex.Replace(strMonthlyPrice, "[^\\d.]", ""));
					}
					else if (p.Key == amazonPrefix + yearlyCode)
					{
						strYearlyPrice = p.Value.Price;
						yearlyPrice = decimal.Parse(Regex.Replace(strYearlyPrice, "[^\\d.]", ""));
					}
				} catch (FormatException fe) {
					monthlyPrice = 0;
					yearlyPrice = 0;
				}
			}

			DrawPriceUI ();
		}

		/// <summary>
		/// *** Amazon Callback ***
		/// </summary>
		private void getUserDataResponseCallback(GetUserDataResponse eventName)
		{
		}

		/// <summary>
		/// *** Amazon Callback ***
		/// </summary>
		private void purchaseResponseCallback (PurchaseResponse eventName)
		{
			RunOnUiThread (delegate {
				if(eventName.Status == "SUCCESSFUL")
				{
					UserStateDTO userState = UserStateDTO.getLocal ();
					NotifyFulfillmentInput nfout = new NotifyFulfillmentInput();

					// update the sub date
					DateTime fromDate = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
					// PurchaseDate is read as milliseconds since the Unix epoch in UTC, so
					// 86400000 is one day after the epoch.
					DateTime toDate = fromDate.AddMilliseconds (Convert.ToDouble(eventName.PurchaseReceipt.PurchaseDate));
					userState.MWSubscriptionSource = SubscriptionSources.Amazon;

					// Only a SKU matching one of the two cases sets the type and end date. Any
					// other SKU keeps whatever the stored user state already had.
					switch(eventName.PurchaseReceipt.Sku)
					{
						case amazonPrefix + monthlyCode:
							userState.MWSubscriptionType = SubscriptionTypes.Monthly;
							userState.subEndDate = toDate.AddMonths(1);
							break;

						case amazonPrefix + "annual":
							userState.MWSubscriptionType = SubscriptionTypes.Yearly;
							userState.subEndDate = toDate.AddYears(1);
							break;
					}

					// The subscription is sent through API.subscribeApps before the local save,
					// with the Amazon receipt id as its identifier.
					API.subscribeApps(new SubscribeAppData {
							userId = userState.userId.ToString(),
							subEndDate = userState.subEndDate.ToString(),
							subSource = userState.MWSubscriptionSource.ToString(),
							subId = eventName.PurchaseReceipt.ReceiptId,
							subType = userState.MWSubscriptionType.ToString()
						});
					userState.saveLocal();

					// Amazon is told the purchase was fulfilled only after the user state is sent
					// and saved.
					nfout.FulfillmentResult = "FULFILLED";
					nfout.ReceiptId = eventName.PurchaseReceipt.ReceiptId;
					amazonIAP.NotifyFulfillment(nfout);
					EndActivity();

				}
				else
				{
					// Any status other than SUCCESSFUL triggers a purchase-updates request, which
					// is answered in getPurchaseUpdatesResponseCallback.
					ResetInput pop = new ResetInput();
					amazonIAP.GetPurchaseUpdates(pop);
				}
			});
		}

		/// <summary>
		/// *** Amazon Callback ***
		/// </summary>
		private void  getProductDataResponseCallback (GetProductDataResponse eventName)
		{
			RunOnUiThread (delegate {
				LoadAmazonPrices(eventName);
			});
		}

		/// <summary>
		/// *** Amazon Callback ***
		/// </summary>
		private void  getPurchaseUpdatesResponseCallback (GetPurchaseUpdatesResponse eventName)
		{
			RunOnUiThread (delegate {
				// Only the first returned receipt is marked unavailable; any further receipts are
				// left as they are.
				if(eventName.Receipts.Count > 0)
				{
				      NotifyFulfillmentInput pop = new NotifyFulfillmentInput();
				      pop.FulfillmentResult = "UNAVAILABLE";
				      pop.ReceiptId = eventName.Receipts[0].ReceiptId;
				      amazonIAP.NotifyFulfillment( pop );
				}
			});
		}

		/// <summary>
		/// Handles the error.  This should be used to generate a fatal message dialog.
		/// </summary>
		/// <param name='sender'>
		/// Sender.
		/// </param>
		/// <param name='e'>
		/// E.
		/// </param>
		void HandleError(object sender, RaiseThrowableEventArgs e)
		{
			// Marking the exception handled makes the runtime continue instead of terminating the
			// app.
			e.Handled = true;
		}
	}
}
