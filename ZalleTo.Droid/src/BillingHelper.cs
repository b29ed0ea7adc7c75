/*
 * Wraps the Plugin.InAppBilling client to load subscription plans, buy a subscription, restore or
 * update one from the user's Play purchase history, and format product prices. Callers use TryDo,
 * which connects for subscriptions, routes the BillingAction through DoAction, then disconnects.
 * Purchase-plugin errors become string resource ids raised through OnError. After a purchase or
 * restore, the end date is the purchase's UTC transaction date plus one or twelve months, sent
 * through API; the anonymous call is used when the local UserStateDTO is not signed in. Results
 * come back only through the four events, so handlers must be attached first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Renderscripts;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Android.Icu.Text;
using Android.Icu.Util;
using Java.Util;

using Plugin.CurrentActivity;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;

using ZalleTo.Droid.Helpers;


namespace ZalleTo.Droid
{
    public class BillingHelper
    {
        /// <summary>
        /// Plugin instance taken once in the constructor and reused by every method; connection
        /// state lives on it, not in this class.
        /// </summary>
        IInAppBilling billing;

        // Events & Handlers

        public event UpdateDoneEventHandler OnUpdateDone;
        /// <summary>
        /// Raised with a string resource id when a restore or update finishes, including the
        /// no-item outcome; like the other events it is invoked without a null check, so a handler
        /// must be attached before the call.
        /// </summary>
        public delegate void UpdateDoneEventHandler(int msgId);

        public event ErrorEventHandler OnError;
        /// <summary>
        /// Carries a string resource id for a purchase failure; TryDo passes 0 when the
        /// PurchaseError value is not one of those it maps.
        /// </summary>
        public delegate void ErrorEventHandler(int msgId);

        public event OnGetSubscriptionPlansEventHandler OnGetSubscriptionPlans;
        /// <summary>
        /// Receives the product details fetched for the configured SKU list.
        /// </summary>
        public delegate void OnGetSubscriptionPlansEventHandler(IEnumerable<InAppBillingProduct> products);

        public event ProductPurchasedEventHandler OnProductPurchased;
        /// <summary>
        /// Raised only after a purchase; in MakePurchase, only when the server reports success.
        /// </summary>
        public delegate void ProductPurchasedEventHandler(InAppBillingPurchase purchase);

        // Constructor
        public BillingHelper()
        {
            this.billing = CrossInAppBilling.Current;
        }
        public async Task Disconnect()
        {
            // Used by TryDo after each action; GetAllPurchases disconnects on its own in its
            // finally block.
            await this.billing.DisconnectAsync();
        }

        // Primary Interface
        public async Task TryDo(BillingAction action, InAppBillingProduct subToPurchase = null)
        {
            // Failures other than InAppBillingPurchaseException, including ones from connecting,
            // are caught and dropped below, so the caller gets no event.
            try
            {
                // All actions run as subscription work, so the connection is opened for the
                // subscription item type.
                ItemType itemType = ItemType.Subscription;
                bool connected = await this.billing.ConnectAsync(itemType);

                // When the connection fails the method returns quietly: no event is raised and no
                // disconnect is attempted.
                if (!connected)
                {
                    return;
                }

                await this.DoAction(action, subToPurchase);
                // Skipped when DoAction throws, since control jumps straight to the catch blocks.
                await this.Disconnect();
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                int msgId = 0;
                // Maps the plugin's error to a user-facing string; several errors share one
                // message, e.g. BillingUnavailable, ProductRequestFailed and ServiceUnavailable
                // all give IAPPing_Unavailable.
                switch (purchaseEx.PurchaseError)
                {
                    case PurchaseError.AlreadyOwned:
                        msgId = Resource.String.IAPPing_AlreadySubscribed;
                        break;
                    case PurchaseError.BillingUnavailable:
                    case PurchaseError.ProductRequestFailed:
                    case PurchaseError.ServiceUnavailable:
                        msgId = Resource.String.IAPPing_Unavailable;
                        break;
                    case PurchaseError.DeveloperError:
                        msgId = Resource.String.IAPPing_DeveloperError;
                        break;
                    case PurchaseError.GeneralError:
                        msgId = Resource.String.IAPPing_PaymentInvalid;
                        break;
                    case PurchaseError.ItemUnavailable:
                    case PurchaseError.InvalidProduct:
                        msgId = Resource.String.IAPPing_ItemUnavailable;
                        break;
                    case PurchaseError.NotOwned:
                        msgId = Resource.String.IAPPing_NoItemToRedeem;
                        break;
                    case PurchaseError.PaymentNotAllowed:
                    case PurchaseError.PaymentInvalid:
                        msgId = Resource.String.IAPPing_NoMarketFound;
                        break;
                    case PurchaseError.RestoreFailed:
                        msgId = Resource.String.SubscriptionPing_RestoreFailed;
                        break;
                    case PurchaseError.UserCancelled:
                        msgId = Resource.String.IAPPing_Canceled;
                        break;
                }

                this.OnError(msgId);
            }
            catch (Exception ex)
            {
                // Something went wrong
            }
        }

        /// <summary>
        /// Dispatches one action while TryDo holds the connection; other values do nothing, and
        /// subToPurchase is used only for Purchase.
        /// </summary>
        protected async Task DoAction(BillingAction action, InAppBillingProduct subToPurchase)
        {
            switch (action)
            {
                case BillingAction.Plans:
                    await this.GetSubscriptionPlans();
                    break;

                case BillingAction.Update:
                    await this.UpdateSubscription();
                    break;

                case BillingAction.Purchase:
                    await this.MakePurchase(subToPurchase);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Product ids matched by GetSubTypeFromProductId, RestoreSubscription and
        /// UpdateSubscription to tell monthly from annual.
        /// </summary>
        private const string monthlyCode = "monthlysteps";
        private const string annualCode = "yearlysteps";

        // Internals
        protected async Task GetSubscriptionPlans()
        {
            // The requested SKUs come from Globals_Android.SkuList and are copied into an array
            // for the plugin call.
            var productIds = Globals_Android.SkuList;

            IEnumerable<InAppBillingProduct> results = await this.billing.GetProductInfoAsync(ItemType.Subscription, productIds.ToArray());
            // Results go out through the event rather than a return value, since TryDo returns
            // nothing to its caller.
            this.OnGetSubscriptionPlans(results);
        }

        /// <summary>
        /// Developer payload passed with both purchase calls.
        /// </summary>
        readonly string Payload = "YOUR_DEVELOPER_PAYLOAD";

        /// <summary>
        /// Buys the product as a one-time item and consumes it straight away, so the same product
        /// id can be bought again; it then records a one-day subscription on the server and raises
        /// OnProductPurchased without checking the server reply.
        /// </summary>
        protected async Task MakePurchaseTest(InAppBillingProduct subToPurchase)
        {
            InAppBillingPurchase purchase = await this.billing.PurchaseAsync(subToPurchase.ProductId, ItemType.InAppPurchase, Payload);
            if (purchase == null)
            {
                this.OnError(Resource.String.IAPPing_PaymentInvalid);
                return;
            }

            await this.billing.ConsumePurchaseAsync(subToPurchase.ProductId, purchase.PurchaseToken);

            UserStateDTO local = UserStateDTO.getLocal();
            // Defaults to Monthly; a user already on Monthly is recorded as MonthlyTutoring.
            SubscriptionTypes subType = SubscriptionTypes.Monthly;
            if (local.MWSubscriptionType == SubscriptionTypes.Monthly)
                subType = SubscriptionTypes.MonthlyTutoring;

            if (!local.isSignedIn())
            {
                var subData = new SubscribeAppAnonymousData()
                {
                    anonUserId = Config.Get("anonUserId"),
                    userId = local.userId.ToString()
                };

                // End date is one day from the device's local time, written with the default
                // culture-dependent DateTime text rather than the fixed pattern MakePurchase uses.
                var now = DateTime.Now;
                now = now.AddDays(1);


                subData.subEndDate = now.ToString();
                subData.subSource = SubscriptionSources.GooglePlay.ToString();
                subData.subId = "111111111111111111";
                subData.subType = subType.ToString();

                API.subscribeAppsAnonymous(subData);
            }
            else
            {
                var subData = new SubscribeAppData()
                {
                    userId = local.userId.ToString()
                };

                var now = DateTime.Now;
                now = now.AddDays(1);

                subData.subEndDate = now.ToString();
                subData.subSource = SubscriptionSources.GooglePlay.ToString();
                subData.subId = "111111111111111111";
                subData.subType = subType.ToString();

                API.subscribeApps(subData);
            }

            this.OnProductPurchased(purchase);
        }

        /// <summary>
        /// Buys a subscription with an IAPVerify verifier attached to the plugin call, then records
        /// it on the server; a null purchase or an unmapped product id raises
        /// IAPPing_PaymentInvalid and nothing is sent.
        /// </summary>
        protected async Task MakePurchase(InAppBillingProduct subToPurchase)
        {
            var verifier = new IAPVerify();
            InAppBillingPurchase purchase = await this.billing.PurchaseAsync(subToPurchase.ProductId, ItemType.Subscription, Payload, verifier);

            if(purchase == null)
            {
                this.OnError(Resource.String.IAPPing_PaymentInvalid);
            }
            else
            {
                UserStateDTO local = UserStateDTO.getLocal();
                SubscriptionTypes sub = GetSubTypeFromProductId(subToPurchase.ProductId);
                if(sub == SubscriptionTypes.None)
                {
                    this.OnError(Resource.String.IAPPing_PaymentInvalid);
                    return;
                }
                   
                // Monthly and MonthlyTutoring extend by one month; Annual and AnnualTutoring by
                // twelve.
                int monthsExtend = sub == SubscriptionTypes.Monthly || sub == SubscriptionTypes.MonthlyTutoring ? 1 : 12;

                UserStateResponse Response;
                // Anonymous users are recorded with the stored anonUserId through
                // subscribeAppsAnonymous; signed-in users go through subscribeApps with only the
                // user id.
                if (!local.isSignedIn())
                {
                    var subData = new SubscribeAppAnonymousData()
                    {
                        anonUserId = Config.Get("anonUserId"),
                        userId = local.userId.ToString()
                    };
                    DateTime originalDate = purchase.TransactionDateUtc;
                    // AddMonths keeps the day of month where it can and clamps otherwise: a
                    // transaction on the 31st plus one month into a 30-day month ends on the 30th.
                    DateTime expireDate = originalDate.AddMonths(monthsExtend);


                    // Written in a fixed pattern with milliseconds rather than the default
                    // ToString form.
                    subData.subEndDate = expireDate.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    subData.subSource = SubscriptionSources.GooglePlay.ToString();
                    subData.subId = purchase.PurchaseToken;
                    subData.subType = sub.ToString();
                    // validated is sent as the text of true.ToString(), that is "True".
                    subData.validated = true.ToString();

                    Response = API.subscribeAppsAnonymous(subData);
                }
                else
                {
                    var subData = new SubscribeAppData()
                    {
                        userId = local.userId.ToString()
                    };

                    DateTime originalDate = purchase.TransactionDateUtc;
                    DateTime expireDate = originalDate.AddMonths(monthsExtend);

                    subData.subEndDate = expireDate.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    subData.subSource = SubscriptionSources.GooglePlay.ToString();
                    subData.subId = purchase.PurchaseToken;
                    subData.subType = sub.ToString();
                    subData.validated = true.ToString();

                    Response = API.subscribeApps(subData);
                }

                // Only this path checks the server reply: Success raises OnProductPurchased, any
                // other status raises IAPPing_PaymentFailed.
                if (Response.status == ResponseStatuses.Success)
                {
                    Android.Util.Log.Debug("[DEBUG]", "Purchased");
                    this.OnProductPurchased(purchase);
                }
                else
                {
                    Android.Util.Log.Debug("[DEBUG]", "Failed");
                    this.OnError(Resource.String.IAPPing_PaymentFailed);
                }
            }
        }

        /// <summary>
        /// Re-sends the newest non-refunded subscription purchase to the server for the current
        /// user. It opens its own connection through GetAllPurchases, so it can be called without
        /// TryDo, and reports through OnUpdateDone; an unmapped product id reports through OnError
        /// instead.
        /// </summary>
        public async Task RestoreSubscription()
        {
            InAppBillingPurchase purchase = await this.GetMostRecentPurchase();
            UserStateDTO userState = UserStateDTO.getLocal();

            if (purchase == null || purchase.State == PurchaseState.Refunded)
            {
                this.OnUpdateDone(Resource.String.SubscriptionPing_NoItemToRedeem);
                return;
            }

            // One month for the three monthly ids, twelve for everything else, e.g.
            // "yearly_tutoring" gives 12; an unknown id also gets 12 but is rejected by the next
            // check.
            int monthsExtend = purchase.ProductId == monthlyCode || purchase.ProductId == "monthly" || purchase.ProductId == "monthly_tutoring" ? 1 : 1 * 12;
            SubscriptionTypes purchaseSubType = GetSubTypeFromProductId(purchase.ProductId);
            if (purchaseSubType == SubscriptionTypes.None)
            {
                this.OnError(Resource.String.IAPPing_PaymentInvalid);
                return;
            }

            if (userState.isSignedIn())
            {
                var subData = new SubscribeAppData()
                {
                    userId = userState.userId.ToString(),
                };

                DateTime originalDate = purchase.TransactionDateUtc;
                DateTime expireDate = originalDate.AddMonths(monthsExtend);

                subData.subEndDate = expireDate.ToString("yyyy-MM-dd HH:mm:ss.fff");
                subData.subSource = SubscriptionSources.GooglePlay.ToString();
                subData.subId = purchase.PurchaseToken;
                subData.subType = purchaseSubType.ToString();

                // The server reply is not inspected here; NowRedeemed is raised either way.
                API.subscribeApps(subData);
            }
            else
            {

                var subData = new SubscribeAppAnonymousData()
                {
                    anonUserId = Config.Get("anonUserId"),
                    userId = userState.userId.ToString()
                };

                DateTime originalDate = purchase.TransactionDateUtc;
                DateTime expireDate = originalDate.AddMonths(monthsExtend);

                subData.subEndDate = expireDate.ToString("yyyy-MM-dd HH:mm:ss.fff");
                subData.subSource = SubscriptionSources.GooglePlay.ToString();
                subData.subId = purchase.PurchaseToken;
                subData.subType = purchaseSubType.ToString();

                API.subscribeAppsAnonymous(subData);
            }
            this.OnUpdateDone(Resource.String.SubscriptionPing_NowRedeemed);
        }


        /// <summary>
        /// Copies the newest purchase into the local UserStateDTO and calls the server only if the
        /// derived end date is later than the one stored locally.
        /// </summary>
        public async Task UpdateSubscription()
        {
            UserStateDTO userState = UserStateDTO.getLocal();
            // Captured before userState is changed below, since the comparison needs the old
            // value.
            DateTime userOriginalEndDate = userState.subEndDate;

            InAppBillingPurchase purchase = await this.GetMostRecentPurchase();
            if (purchase == null)
            {
                this.OnUpdateDone(Resource.String.SubscriptionPing_NoItemToRedeem);
                return;
            }

            DateTime originalDate = purchase.TransactionDateUtc;
            // Only monthlyCode counts as monthly here; every other id, including "monthly" and
            // "monthly_tutoring", gets twelve months and is recorded as Annual.
            int monthsExtend = purchase.ProductId == monthlyCode ? 1 : 1 * 12;

            // A canceled purchase clears the subscription type but still sets the end date below.
            if (purchase.State == PurchaseState.Canceled)
                userState.MWSubscriptionType = SubscriptionTypes.None;
            else
                userState.MWSubscriptionType = monthsExtend == 1 ? SubscriptionTypes.Monthly : SubscriptionTypes.Annual;

            userState.subEndDate = originalDate.AddMonths(monthsExtend);
            userState.MWSubscriptionSource = SubscriptionSources.GooglePlay;

            // E.g. a stored end date a week past the purchase-derived one means nothing new, so
            // NoItemToRedeem is reported and the server is not called.
            if (userOriginalEndDate >= userState.subEndDate)
            {
                this.OnUpdateDone(Resource.String.SubscriptionPing_NoItemToRedeem);
            }
            else
            {
                API.subscribeApps(new SubscribeAppData()
                {
                    userId = userState.userId.ToString(),
                    subEndDate = originalDate.AddDays(+1).ToString(),
                    subSource = SubscriptionSources.GooglePlay.ToString(),
                    subId = purchase.PurchaseToken,
                    subType = userState.MWSubscriptionType.ToString()
                });

                this.OnUpdateDone(Resource.String.SubscriptionPing_NowRedeemed);
            }
        }

        /// <summary>
        /// Maps a store product id to a SubscriptionTypes value; both the constants and the plain
        /// "monthly"/"yearly" names are accepted, and any other id, including null, gives None.
        /// </summary>
        protected SubscriptionTypes GetSubTypeFromProductId(string prodId)
        {
            // billing will return productId with same name of local constant
            switch (prodId)
            {
                case "yearly_tutoring":
                    return SubscriptionTypes.AnnualTutoring;
                case "monthly_tutoring":
                    return SubscriptionTypes.MonthlyTutoring;
                case annualCode:
                    return SubscriptionTypes.Annual;
                case monthlyCode:
                    return SubscriptionTypes.Monthly;
                case "monthly":
                    return SubscriptionTypes.Monthly;
                case "yearly":
                    return SubscriptionTypes.Annual;
                default:
                    return SubscriptionTypes.None;
            }
        }

        /// <summary>
        /// Picks the purchase with the latest TransactionDateUtc among non-refunded ones; on a tie
        /// the first one seen stays. Returns null when none qualify.
        /// </summary>
        protected async Task<InAppBillingPurchase> GetMostRecentPurchase()
        {
            SyvilinUserDTO.getLocal();
            InAppBillingPurchase mostRecent = null;
            
            var purchases = await this.GetAllPurchases();
            try
            {
                // When GetAllPurchases returns null this foreach throws, and the catch below turns
                // that into a null result.
                foreach (InAppBillingPurchase purchase in purchases)
                {
                    DateTime transactionDate = purchase.TransactionDateUtc;
                    if (mostRecent == null)
                    {
                        if(purchase.State != PurchaseState.Refunded)
                            mostRecent = purchase;
                    }
                    else
                    {
                        var getMostRecentTrans = mostRecent.TransactionDateUtc;
                        if (transactionDate > getMostRecentTrans && purchase.State != PurchaseState.Refunded)
                            mostRecent = purchase;
                    }
                }
            }
            catch (Exception x)
            {
                return null;
            }
            return mostRecent;
        }

        /// <summary>
        /// Opens its own connection, fetches subscription purchases and disconnects in finally on
        /// every path, including the early offline return; any exception or a null list yields
        /// null.
        /// </summary>
        protected async Task<IEnumerable<InAppBillingPurchase>> GetAllPurchases()
        {
            var itemType = ItemType.Subscription;

            try
            {
                var connected = await this.billing.ConnectAsync(itemType);

                if (!connected)
                {
                    //we are offline or can't connect, don't try to restore
                    return null;
                }

                IEnumerable<InAppBillingPurchase> purchases = await this.billing.GetPurchasesAsync(itemType);

                //check for null just in case
                if (purchases != null)
                {
                    return purchases;
                } 
            }
            //billing exception handling
            catch (InAppBillingPurchaseException purchaseEx)
            {

            }
            //normal exception handling...
            catch (Exception ex)
            {

            }
            finally
            {
                await this.billing.DisconnectAsync();
            }

            return null;
        }

        public static decimal GetPrice(InAppBillingProduct prod)
        {
            // Converts the plugin's micro-units to currency units, e.g. 4990000 becomes 4.99.
            return (((decimal)prod.MicrosPrice) / (decimal)1000000);
        }

        /// <summary>
        /// overInterval divides the price to show a per-period figure, e.g. 59990000 micros over 12
        /// gives 4.99916..., shown with at most two fraction digits; hideZeroCents removes all
        /// fraction digits whatever the cents are.
        /// </summary>
        public static string FormatPrice(InAppBillingProduct prod, double overInterval = 1, bool hideZeroCents = false)
        {
            // Uses the device locale for layout and symbol placement but the product's own
            // currency code.
            NumberFormat formatter = NumberFormat.GetCurrencyInstance(Locale.Default);
            formatter.Currency = Android.Icu.Util.Currency.GetInstance(prod.CurrencyCode);
            double price = prod.MicrosPrice / 1000000d / overInterval;
            formatter.MaximumFractionDigits = hideZeroCents ? 0 : 2;
            return formatter.Format(price);
        }

        public static string FormatPriceDifference(InAppBillingProduct sbs, InAppBillingProduct tutoring)
        {
            // Difference in currency units, formatted in the first product's currency; e.g.
            // 9990000 minus 4990000 micros is 5.0, an even amount, so no cents are shown.
            var price = ((double)tutoring.MicrosPrice - (double)sbs.MicrosPrice) / 1000000;
            NumberFormat formatter = NumberFormat.GetCurrencyInstance(Locale.Default);
            formatter.Currency = Android.Icu.Util.Currency.GetInstance(sbs.CurrencyCode);
            formatter.MaximumFractionDigits = EvenDollar(price) ? 0 : 2;
            return formatter.Format(price);
        }

        public static bool EvenDollar(double price)
        {
            // Rounds to whole cents and checks the cent part: 2.00 gives 200 % 100 = 0, true; 2.50
            // gives 50, false.
            return System.Convert.ToInt32(price * 100) % 100 == 0;
        }

        /// <summary>
        /// Selects the branch DoAction takes inside TryDo.
        /// </summary>
        public enum BillingAction
        {
            Update,
            Plans,
            Purchase
        }
    }
}
