/*
 * Validates subscription purchases from Google Play, the App Store and Amazon, and records the
 * outcome with the app's backend or local user data. The Google and iOS paths each derive an
 * expiry as Unix milliseconds, turn it into a DateTime counted from the 1970 UTC epoch, and send a
 * subscription record through API.subscribeApps, or API.subscribeAppsAnonymous for a user who is
 * not signed in. iOS receipts go through IOSReceiptVerification, which posts them as JSON to the
 * App Store verifyReceipt service and retries on the sandbox when production returns the
 * test-environment status. The Google path keeps its access token and expiry in Config so later
 * calls reuse the token until shortly before it lapses. The remaining classes are JSON shapes for
 * receipt data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net;
using System.IO;
using ModernHttpClient;
using ZalleTo.Helpers;
using System.Globalization;

namespace ZalleTo
{
    public static class IAP
    {
        /// <summary>
        /// Returns true only when the device is connected, the Play lookup gives a positive
        /// validUntil timestamp and the backend accepts the record; any exception is logged and the
        /// method returns false.
        /// </summary>
        public static async Task<Boolean> validateGoogleReceipt(string packagename,string productid, string purchasetoken, string orderid,Decimal  amount)
        {
			if (DataSvcHelper.IsConnected ()) {
				try {
					string accessToken = Config.Get ("GoogleAccessToken");
					string tokenExpiration = Config.Get ("GoogleAccessTokenExpiration");
					bool tokenValid = false;
					if (!string.IsNullOrEmpty (accessToken) && !string.IsNullOrEmpty (tokenExpiration)) {
						DateTime now = DateTime.Now;
						// Adding five seconds treats a token that is about to lapse as already
						// expired. For example, with an expiry of 12:00:00 and a current time of
						// 11:59:57, the shifted 12:00:02 is not earlier, so the token is
						// refreshed.
						now = now.AddSeconds (5);
						// The stored expiry text was written below with DateTime.ToString() in the
						// current culture, and Convert.ToDateTime reads it back in that same
						// culture.
						if (now.CompareTo (Convert.ToDateTime (tokenExpiration)) < 0) {
							tokenValid = true;
						}
					}
					if (!tokenValid) {
						accessToken = await GoogleClient.refreshAccessToken ();
						// On an empty token nothing is cached and the Play lookup is skipped, so
						// valid stays false, yet the backend still receives a record with the
						// epoch as its end date.
						if (accessToken != "") {
							Config.Set ("GoogleAccessToken", accessToken);
							// The new token is taken to last 3600 seconds from now, in local time.
							Config.Set ("GoogleAccessTokenExpiration", DateTime.Now.AddSeconds (3600).ToString ());
						}
					}
					// The default "0" makes the end date the epoch itself when no lookup result is
					// available.
					string subEndTimestampMsec = "0";
					bool valid = false;
					if (accessToken != "") {
						GooglePlaySubscription result = await GoogleClient.getGooglePlaySubscription (productid, purchasetoken, accessToken);
						subEndTimestampMsec = result.validUntilTimestampMsec.ToString ();
						valid = result.validUntilTimestampMsec > 0;
					}
					UserStateDTO userstate = UserStateDTO.getLocal ();
					DateTime d = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
					// The timestamp counts milliseconds from the UTC epoch; 86400000 gives
					// midnight UTC one day later.
					DateTime EndDate = d.AddMilliseconds (Convert.ToDouble (subEndTimestampMsec));
					
					var data = new SubscribeAppData ();
					data.userId = userstate.userId.ToString ();
					// This uses the current culture's default format, whereas the iOS paths send
					// en-US "G" text.
					data.subEndDate = EndDate.ToString ();
					data.subSource = SubscriptionSources.GooglePlay.ToString ();
					data.subId = purchasetoken;
					// Only the exact id "monthly" maps to Monthly here, and every other id is sent
					// as Yearly; this mapping is separate from GetSubType.
					data.subType = productid == "monthly" ? SubscriptionTypes.Monthly.ToString () : SubscriptionTypes.Yearly.ToString ();

					data.validated = valid.ToString ();

					// The backend call is synchronous, and a non-success status returns false even
					// when the Play check passed.
					var response = API.subscribeApps (data);
					if (response.status != ResponseStatuses.Success) {
						return false;
					}
					return valid;
				} catch(Exception ex) {
					Globals.LogException ("ZalleTo.IAP.validateGoogleReceipt", ex);
				}
			}
			return false;
        }

        /// <summary>
        /// Works from a payload that has already been fetched, picks the receipt with the latest
        /// expiry, rejects expired subscriptions, then reports to the backend under the signed-in
        /// or anonymous record type. No connectivity check is made here.
        /// </summary>
        public static async Task<Boolean> validateIOSReceiptForRetry(IOS7ReceiptPayload receipt, string receiptString)
        {
            try
            {
                var sub = GetLatestReceiptData(receipt);
                var subEndTimestampMsec = sub.Item2;
                var rec = sub.Item1;

                // An empty string from GetLatestReceiptData means that no receipt carried a usable
                // expiry.
                bool valid = (subEndTimestampMsec != "");
                if (!valid)
                    subEndTimestampMsec = "0";

                SyvilinUserDTO syvilinuser = SyvilinUserDTO.getLocal();
                DateTime d = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                DateTime SubEndDate = d.AddMilliseconds(Convert.ToDouble(subEndTimestampMsec));
                // When no expiry was found, the "0" timestamp gives the epoch, which is earlier
                // than now, so the method returns here; rec can therefore be null only on this
                // path and is never dereferenced below.
                if (DateTime.Compare(SubEndDate, DateTime.Now) < 0)//expired
                {
                    return false;
                }

                UserStateDTO userstate = UserStateDTO.getLocal();
                SubscriptionTypes stype = GetSubType(rec.product_id);
                // Anonymous users are sent with the anonUserId kept in Config, and their record
                // carries no validated flag.
                if (!userstate.isSignedIn())
                {
                    var rd = new SubscribeAppAnonymousData();
                    rd.anonUserId = Config.Get("anonUserId");
                    rd.userId = userstate.userId.ToString();
                    // En-US "G" gives month/day/year with 12-hour time and AM/PM, which keeps the
                    // text independent of the device culture.
                    rd.subEndDate = SubEndDate.ToString("G", new CultureInfo("en-US"));
                    rd.subSource = SubscriptionSources.iTunes.ToString();
                    // The "7" prefix marks the receipt format, and validateIOSReceiptLocal splits
                    // off this first character to choose GetReceipt7 or GetReceipt6.
                    rd.subId = "7" + receiptString;
                    rd.subType = stype.ToString();
                    var response = API.subscribeAppsAnonymous(rd);
                    if (response.status != ResponseStatuses.Success)
                    {
                        return false;
                    }
                }
                else
                {
                    var data = new SubscribeAppData();
                    data.userId = userstate.userId.ToString();
                    data.subEndDate = SubEndDate.ToString("G", new CultureInfo("en-US"));
                    data.subSource = SubscriptionSources.iTunes.ToString();
                    data.subId = "7" + receiptString;
                    data.subType = stype.ToString();

                    data.validated = valid.ToString();

                    var response = API.subscribeApps(data);
                    if (response.status != ResponseStatuses.Success)
                    {
                        return false;
                    }
                }
                // Reaching this point requires an unexpired end date, which in turn requires valid
                // to be true.
                return valid;
            }
            catch { }
            // Any exception during parsing or the backend calls ends here with false.
            return false;
        }

        /// <summary>
        /// subscriptionid carries a one-character format marker ("7" or "6") followed by the
        /// receipt data. Here valid means only that an expiry was found; unlike the retry path, a
        /// past end date is not rejected. When updateUser is false the backend is not contacted and
        /// only validity is returned.
        /// </summary>
        public static async Task<Boolean> validateIOSReceiptLocal(string subscriptionid, string productid, string transactionid, Decimal amount, Boolean updateUser)
        {
            string subEndTimestampMsec = "";
            if (DataSvcHelper.IsConnected())
            {
                try
                {
                    // An empty subscriptionid makes Substring throw, and the catch below then
                    // turns that into false.
                    String iostype = subscriptionid.Substring(0, 1);
                    String receipt = subscriptionid.Substring(1);
                    if (iostype == "7")
                    {
                        // Only a Success status contributes an expiry; any other status leaves the
                        // timestamp empty, so valid becomes false.
                        var result = IOSReceiptVerification.GetReceipt7(receipt);
                        if (result.status == IOSStatusCodes.Success)
                        {
                            subEndTimestampMsec = GetLatestEndDate7(result);
                        }
                    } else if (iostype == "6")
                    {
                        var result = IOSReceiptVerification.GetReceipt6(receipt);
                        if(result != null && result.status == IOSStatusCodes.Success)
                        {
                            subEndTimestampMsec = GetLatestEndDate6(result);
                        }
                    }
                    bool valid = (subEndTimestampMsec != "");
                    if (!valid)
                        subEndTimestampMsec = "0";

					DateTime d = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
					DateTime EndDate = d.AddMilliseconds (Convert.ToDouble (subEndTimestampMsec));

					UserStateDTO userstate = UserStateDTO.getLocal ();
                    SubscriptionTypes stype = GetSubType(productid);
                    // With updateUser false the record steps are skipped entirely.
                    if (updateUser)
                    {
                        if (!userstate.isSignedIn())
                        {
                            var data = new SubscribeAppAnonymousData();
                            data.anonUserId = Config.Get("anonUserId");
                            data.userId = userstate.userId.ToString();
                            data.subEndDate = EndDate.ToString("G", new CultureInfo("en-US"));
                            data.subSource = SubscriptionSources.iTunes.ToString();
                            // The stored subscription id keeps its format prefix, so it can be fed
                            // straight back into this method.
                            data.subId = subscriptionid;
                            data.subType = stype.ToString();
                            var logresponse = API.subscribeAppsAnonymous(data);
                            if (logresponse.status != ResponseStatuses.Success)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            var data = new SubscribeAppData();
                            data.userId = userstate.userId.ToString();
                            data.subEndDate = EndDate.ToString("G", new CultureInfo("en-US"));
                            data.subSource = SubscriptionSources.iTunes.ToString();
                            data.subId = subscriptionid;
                            data.subType = stype.ToString();
                            data.validated = valid.ToString();

                            var logresponse = API.subscribeApps(data);
                            if (logresponse.status != ResponseStatuses.Success)
                            {
                                return false;
                            }
                        }
                    }
                    return valid;
                }
                catch (Exception ex)
                {
                }
            }
			// Reached when the device is offline or an exception was swallowed above.
			return false;
        }

        /// <summary>
        /// Maps store product ids to subscription types by exact match. Monthly and Yearly each
        /// have two ids, and the tutoring ids map to their own types. Any other id, null included,
        /// gives NotSet.
        /// </summary>
        public static SubscriptionTypes GetSubType(string productid)
        {
            SubscriptionTypes stype;
            switch (productid)
            {
                case "syvilin.steps.monthly":
                    stype = SubscriptionTypes.Monthly;
                    break;
                case "com.galmevex.syvilin.monthly":
                    stype = SubscriptionTypes.Monthly;
                    break;
                case "syvilin.tutoring.monthly":
                    stype = SubscriptionTypes.MonthlyTutoring;
                    break;
                case "syvilin.steps.annual":
                    stype = SubscriptionTypes.Yearly;
                    break;
                case "com.galmevex.syvilin.annual":
                    stype = SubscriptionTypes.Yearly;
                    break;
                case "syvilin.tutoring.annual":
                    stype = SubscriptionTypes.YearlyTutoring;
                    break;
                default:
                    stype = SubscriptionTypes.NotSet;
                    break;
            }
            return stype;
        }

        // returns the latest endate as a string of mills

        private static string GetLatestEndDate7(IOS7ReceiptPayload receipt7)
        {
            // Stays empty when no receipt has an expiry later than the epoch.
            String subscriptionenddate = "";

            DateTime ts = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The epoch doubles as the "nothing found yet" sentinel, so an expiry at or before it
            // can never win, and the check after the loop depends on that.
            DateTime latestenddate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Entries from in_app and latest_receipt_info are merged; a receipt listed in both
            // does no harm because only the maximum expiry is kept.
            var inappreceipts = new List<IOS7IAPReceipt>();

            if (receipt7.receipt.in_app != null)
            {
                inappreceipts.AddRange(receipt7.receipt.in_app);
            }
            if (receipt7.latest_receipt_info != null)
            {
                inappreceipts.AddRange(receipt7.latest_receipt_info);
            }

            foreach (IOS7IAPReceipt rec in inappreceipts.ToArray())
            {
                String expireTimestampString = rec.expires_date;
                String expireTimestamp = "";
                if (!String.IsNullOrEmpty(expireTimestampString))
                {
                    double d;
                    // A numeric expiry is taken to already be milliseconds, such as "86400000".
                    if (double.TryParse(expireTimestampString, out d))
                    { 
                        expireTimestamp = expireTimestampString;
                    }
                    else
                    {
                        DateTime possdt,expiredatetime;
                        // Otherwise the text is parsed as a date in the current culture; the
                        // TryParse result is discarded and Convert.ToDateTime parses the same text
                        // again.
                        if (DateTime.TryParse(expireTimestampString, out possdt))
                        {
                            expiredatetime = Convert.ToDateTime(expireTimestampString);
                        }
                        else
                        {
                            try
                            {
                                // When the whole text does not parse, the last space and
                                // everything after it are cut off, so text of the form yyyy-MM-dd
                                // HH:mm:ss followed by a space and a suffix parses without the
                                // suffix.
                                expiredatetime = Convert.ToDateTime(expireTimestampString.Substring(0, expireTimestampString.LastIndexOf(" ")));
                            }
                            catch (Exception ex)
                            {
                                // Falls back to that exact invariant format. Text with no space
                                // makes LastIndexOf return -1, and Substring then throws out of
                                // this method to the caller.
                                expiredatetime = DateTime.ParseExact(expireTimestampString.Substring(0, expireTimestampString.LastIndexOf(" ")), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                            }
                        }
                        // Subtract compares ticks only and ignores DateTime.Kind, so the parsed
                        // clock time is counted as if it were UTC.
                        TimeSpan expireTS = expiredatetime.Subtract(ts);
                        expireTimestamp = expireTS.TotalMilliseconds.ToString();
                    }
                }
                // Convert.ToInt64 needs an integer string, so a numeric expiry with a fractional
                // part throws here. The strict comparison keeps the first receipt among equal
                // expiries.
                if (expireTimestamp != "" && ts.AddMilliseconds(Convert.ToInt64(expireTimestamp)) > latestenddate)
                {
                    latestenddate = ts.AddMilliseconds(Convert.ToInt64(expireTimestamp));
                }
            }
            if (latestenddate != ts)
            {
                subscriptionenddate = latestenddate.Subtract(ts).TotalMilliseconds.ToString();
            }
            return subscriptionenddate;
        }

        /// <summary>
        /// The iOS 6 payload holds a single receipt, so only receipt.expires_date is read;
        /// latest_receipt_info is not consulted and no maximum is taken.
        /// </summary>
        public static string GetLatestEndDate6(IOS6ReceiptPayload receipt6)
        {
            String subscriptionenddate = "";

            DateTime ts = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime latestenddate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            String expireTimestampString = receipt6.receipt.expires_date;
            if (expireTimestampString != "")
            {
                double d;
                if (double.TryParse(expireTimestampString, out d))
                { 
                    // A numeric expiry is returned unchanged as the millisecond string.
                    subscriptionenddate = expireTimestampString;
                }
                else
                {
                    DateTime possdt,expiredatetime;
                    if(DateTime.TryParse(expireTimestampString, out possdt)){
                        expiredatetime = Convert.ToDateTime(expireTimestampString);
                    }else{
                        // The trailing token after the last space is dropped. This variant has no
                        // exact-format fallback, so text that still fails to parse throws to the
                        // caller.
                        expiredatetime = Convert.ToDateTime(expireTimestampString.Substring(0,expireTimestampString.LastIndexOf(" ")));
                    }

                    TimeSpan expireTS = expiredatetime.Subtract(ts);
                    subscriptionenddate = expireTS.TotalMilliseconds.ToString();
                }
            }
            return subscriptionenddate;
        }

        /// <summary>
        /// Runs the same scan as GetLatestEndDate7 but also remembers which receipt had the latest
        /// expiry. It returns (null, "") when no receipt has a usable expiry after the epoch.
        /// </summary>
        private static Tuple<IOS7IAPReceipt, String> GetLatestReceiptData(IOS7ReceiptPayload receipt7)
        {
            String subscriptionenddate = "";

            DateTime ts = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime latestenddate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            IOS7IAPReceipt latestIAPReceipt = null;

            var inappreceipts = new List<IOS7IAPReceipt>();

            if (receipt7.receipt.in_app != null)
            {
                inappreceipts.AddRange(receipt7.receipt.in_app);
            }
            if (receipt7.latest_receipt_info != null)
            {
                inappreceipts.AddRange(receipt7.latest_receipt_info);
            }

            foreach (IOS7IAPReceipt rec in inappreceipts.ToArray())
            {
                String expireTimestampString = rec.expires_date;
                String expireTimestamp = "";
                if (!String.IsNullOrEmpty(expireTimestampString))
                {
                    double d;
                    if (double.TryParse(expireTimestampString, out d))
                    {
                        expireTimestamp = expireTimestampString;
                    }
                    else
                    {

                        DateTime possdt, expiredatetime;
                        if (DateTime.TryParse(expireTimestampString, out possdt))
                        {
                            expiredatetime = Convert.ToDateTime(expireTimestampString);
                        }
                        else
                        {
                            try
                            {
                                expiredatetime = Convert.ToDateTime(expireTimestampString.Substring(0, expireTimestampString.LastIndexOf(" ")));
                            }
                            catch (Exception ex)
                            {
                                expiredatetime = DateTime.ParseExact(expireTimestampString.Substring(0, expireTimestampString.LastIndexOf(" ")), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                            }
                        }
                        TimeSpan expireTS = expiredatetime.Subtract(ts);
                        expireTimestamp = expireTS.TotalMilliseconds.ToString();
                    }
                }
                if (expireTimestamp != "" && ts.AddMilliseconds(Convert.ToInt64(expireTimestamp)) > latestenddate)
                {
                    latestenddate = ts.AddMilliseconds(Convert.ToInt64(expireTimestamp));
                    // Because the comparison is strict and in_app entries come first, an equal
                    // expiry in latest_receipt_info does not replace the in_app receipt.
                    latestIAPReceipt = rec;
                }
            }
            if (latestenddate != ts)
            {
                subscriptionenddate = latestenddate.Subtract(ts).TotalMilliseconds.ToString();
            }

            return new Tuple<IOS7IAPReceipt, string>(latestIAPReceipt, subscriptionenddate);

        }

        /// <summary>
        /// Asks the backend to validate the purchase token. On success, it updates the local user's
        /// subscription fields and saves an order record built from sku, requestid and amount. A
        /// Failure status is logged, and every other outcome returns false.
        /// </summary>
        public static async Task<Boolean> validateAmazonReceipt(string userid, string sku, string purchasetoken, string requestid, Decimal amount)
        {
            if (DataSvcHelper.IsConnected())
            {
                try
                {
                    var ws = new ApiClient(ApiClient.Service.ApiGeneral, ApiClient.Endpoint.ValidateAmazonReceipt);
                    ws.AddGetData(userid);
                    ws.AddGetData(purchasetoken);
                    // ws.Invoke runs synchronously and returns the JSON body, which is read as a
                    // ReceiptResponse.
                    var result = Newtonsoft.Json.JsonConvert.DeserializeObject<ReceiptResponse>(ws.Invoke(true));

                    if (result.status == ResponseStatuses.Success)
                    {
                        //Update syvilin subscription status
                        SyvilinUserDTO syvilinuser = SyvilinUserDTO.getLocal();
                        syvilinuser.MWSubscriptionSource = SubscriptionSources.Amazon;
                        // The stored id joins the user id and the purchase token with "||".
                        syvilinuser.MWSubscriptionID = userid + "||" + purchasetoken;
                        DateTime d = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        DateTime EndDate = d.AddMilliseconds(Convert.ToDouble(result.enddate));

                        // The date is stepped back one day, rolled forward by whole periods until
                        // it is no longer before now, and then given the day back. For example,
                        // with an end on the 10th and today the 25th, it becomes the 9th, then the
                        // 9th of next month, then the 10th of next month.
                        EndDate = EndDate.AddDays(-1);

                        // An unrecognised sku leaves the type unchanged and skips the rolling, so
                        // the end date stays as the backend gave it.
                        switch (sku)
                        {
                            case "com.galmevex.syvilin.amazon.monthly":
                                syvilinuser.MWSubscriptionType = SubscriptionTypes.Monthly;
                                while (EndDate.CompareTo(DateTime.Now) < 0)
                                {
                                    EndDate = EndDate.AddMonths(1);
                                }
                                break;
                            case "com.galmevex.syvilin.amazon.annual":
                                syvilinuser.MWSubscriptionType = SubscriptionTypes.Yearly;
                                while (EndDate.CompareTo(DateTime.Now) < 0)
                                {
                                    EndDate = EndDate.AddYears(1);
                                }
                                break;
                        }
                        //add a day to the subscription.
                        EndDate = EndDate.AddDays(1);

                        syvilinuser.MWSubscriptionEndDate = EndDate;
                        syvilinuser.Save(false);

                        //Add order
                        SyvilinOrderDTO syvilinorder = new SyvilinOrderDTO();
                        // The order is linked to the user by email, and requestid serves as its
                        // order number.
                        syvilinorder.MWemail = syvilinuser.MWemail;
                        syvilinorder.OrderDate = DateTime.Now;
                        syvilinorder.OrderDetail = sku;
                        syvilinorder.OrderNumber = requestid;
                        syvilinorder.OrderAmount = amount;
                        syvilinorder.Save();

                        return true;
                    }
                    else if (result.status == ResponseStatuses.Failure)
                    {
                        // The backend's own exception is logged; statuses other than Success and
                        // Failure fall through to false without logging.
                        Globals.LogException("ZalleTo.IAP.validateAmazonReceipt", result.exception);
                    }
                }
                catch (Exception ex)
                {
                    Globals.LogException("ZalleTo.IAP.validateAmazonReceipt", ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Produces the same en-US "G" text that the iOS paths build inline for subEndDate.
        /// </summary>
        public static string GetUSCulturedDateString(DateTime _date)
        {
            return _date.ToString("G", new CultureInfo("en-US"));
        }
    }
    public class GoogleReceiptData
    {
        public string productId { get; set; }
        public string purchaseToken { get; set; }
    }

    public class IOSReceiptData
    {
        public string receipt { get; set; }
    }

    /// <summary>
    /// Property names match the verifyReceipt JSON keys so that JsonConvert maps them by name. In
    /// this shape latest_receipt_info is an array, while in IOS6ReceiptPayload it is a single
    /// receipt.
    /// </summary>
    public class IOS7ReceiptPayload
    {
        public IOSStatusCodes status { get; set; }

        public IOS7AppReceipt receipt { get; set; }
        public string latest_receipt { get; set; }
        public IOS7IAPReceipt[] latest_receipt_info { get; set; }
    }

    public class IOS7AppReceipt
    {
        public string bundle_id { get; set; }
        public string application_version { get; set; }

        public IOS7IAPReceipt[] in_app { get; set; }

        public string original_application_version { get; set; }
        public string expiration_date { get; set; }
    }

    /// <summary>
    /// expires_date stays a string because it may be either milliseconds or date text;
    /// GetLatestEndDate7 and GetLatestReceiptData handle both.
    /// </summary>
    public class IOS7IAPReceipt
    {
        public short quantity { get; set; }

        public string product_id { get; set; }

        public string transaction_id { get; set; }
        public string original_transaction_id { get; set; }
        public string purchase_date { get; set; }
        public string original_purchase_date { get; set; }
        public string expires_date { get; set; }
        public string cancellation_date { get; set; }
        public string app_item_id { get; set; }
        public string version_external_identifier { get; set; }

        public long web_order_line_item_id { get; set; }
    }

    public class IOS6ReceiptPayload
    {
        public IOSStatusCodes status { get; set; }
        public IOS6Receipt receipt { get; set; }
        public string latest_receipt { get; set; }
        public IOS6Receipt latest_receipt_info { get; set; }
    }

    public class IOS6Receipt
    {
        public short quantity { get; set; }

        public string product_id { get; set; }

        public string transaction_id { get; set; }
        public string original_transaction_id { get; set; }
        public string purchase_date { get; set; }
        public string original_purchase_date { get; set; }
        public string expires_date { get; set; }
        public string cancellation_date { get; set; }
        public string app_item_id { get; set; }
        public string version_external_identifier { get; set; }

        public long web_order_line_item_id { get; set; }
    }

    /// <summary>
    /// Posts receipt data to the production verifyReceipt URL first and moves to the sandbox URL
    /// only when production answers with the TestEnvironment status.
    /// </summary>
    public class IOSReceiptVerification
    {
        private const string urlSandbox = "https://sandbox.itunes.apple.com/verifyReceipt";
        private const string urlProduction = "https://buy.itunes.apple.com/verifyReceipt";

        private const string SharedSecret = "YOUR_APP_STORE_SHARED_SECRET";

        /// <summary>
        /// Returns null when the response is empty or any step throws. latestOnly asks the service
        /// to leave out older transactions.
        /// </summary>
        public static IOS7ReceiptPayload GetReceipt7(string receiptData, Boolean latestOnly=false)
        {
            IOS7ReceiptPayload response = null;
            // Receipt data is base64, where '+' can appear but a space cannot, so any spaces are
            // turned back into '+' before sending.
            receiptData = receiptData.Replace(' ', '+');
            try
            {
                string postData = ConvertReceiptToPost(receiptData, latestOnly);
                string jsonResponse = PostRequest(urlProduction, postData);
                if (!string.IsNullOrEmpty(jsonResponse))
                {
                    response = JsonConvert.DeserializeObject<IOS7ReceiptPayload>(jsonResponse);
                    // A TestEnvironment status from production means the receipt belongs to the
                    // sandbox, so the same body is posted there and that answer replaces the
                    // first.
                    if (response.status == IOSStatusCodes.TestEnvironment)
                    {
                        jsonResponse = PostRequest(urlSandbox, postData);
                        if (!string.IsNullOrEmpty(jsonResponse))
                        {
                            response = JsonConvert.DeserializeObject<IOS7ReceiptPayload>(jsonResponse);
                        }
                    }
                }
            } catch (Exception ex)
            {
            }
            return response;
        }

        /// <summary>
        /// Follows the same production-then-sandbox order as GetReceipt7, but does not replace
        /// spaces with '+' and has no latestOnly option.
        /// </summary>
        public static IOS6ReceiptPayload GetReceipt6(string receiptData)
        {
            IOS6ReceiptPayload response = null;
            try
            {
                string postData = ConvertReceiptToPost(receiptData);
                string jsonResponse = PostRequest(urlProduction, postData);
                if (!string.IsNullOrEmpty(jsonResponse))
                {
                    response = JsonConvert.DeserializeObject<IOS6ReceiptPayload>(jsonResponse);
                    if (response.status == IOSStatusCodes.TestEnvironment)
                    {
                        jsonResponse = PostRequest(urlSandbox, postData);
                        if (!string.IsNullOrEmpty(jsonResponse))
                        {
                            response = JsonConvert.DeserializeObject<IOS6ReceiptPayload>(jsonResponse);
                        }
                    }
                }
            }
            catch
            {

            }
            return response;
        }


        /// <summary>
        /// Builds a JSON object with receipt-data and password keys, plus exclude-old-transactions
        /// set to "true" when latestOnly is requested.
        /// </summary>
        private static string ConvertReceiptToPost(string receipt, Boolean latestOnly = false)
        {
            var receiptDict = new Dictionary<string, string>();
            receiptDict.Add("receipt-data", receipt);
            receiptDict.Add("password", SharedSecret);
            if (latestOnly)
            {
                receiptDict.Add("exclude-old-transactions", "true");
            }

            var json = JsonConvert.SerializeObject(receiptDict);

            return json;
        }
        
        /// <summary>
        /// Blocks on the async post; the ConfigureAwait(false) calls in PostRequestAsync let its
        /// continuations run off the caller's context, so the blocked caller is not waited on.
        /// </summary>
        private static string PostRequest(string url, string postData) 
        {
            var byteArray = Encoding.UTF8.GetBytes(postData);
            return PostRequestAsync(url,byteArray).Result;
		}

        private static async Task<string> PostRequestAsync(string url, byte[] byteArray)
        {
            var request = WebRequest.Create(url);
            request.Method = "POST";
            // The JSON body is sent under a text/plain content type.
            request.ContentType = "text/plain";

            try
            {
                // A failure while writing the body is swallowed, and GetResponseAsync then raises
                // the error, which the GetReceipt methods catch and turn into a null result.
                using (var stream = await request.GetRequestStreamAsync().ConfigureAwait(false))
                {
                    stream.Write(byteArray, 0, byteArray.Length);
                }
            }
            catch (Exception ex)
            {
            }

            using (var response = await request.GetResponseAsync().ConfigureAwait(false))
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
