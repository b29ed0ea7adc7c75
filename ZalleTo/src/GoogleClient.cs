// Stands in for the Google Play Developer API that the app asks about a subscription purchase.
// That server is billing: this build holds no service-account credentials, so no access token is
// had and a subscription looked up is never valid (unpaid).
using System.Threading.Tasks;

namespace ZalleTo.Helpers
{
    public static class GoogleClient
    {
        /// <summary>
        /// Returns "" when no token can be had.
        /// </summary>
        public static Task<string> refreshAccessToken()
        {
            return Task.FromResult("");
        }

        public static Task<GooglePlaySubscription> getGooglePlaySubscription(string productId, string purchaseToken, string accessToken)
        {
            return Task.FromResult(new GooglePlaySubscription() { validUntilTimestampMsec = 0 });
        }
    }

    /// <summary>
    /// A subscription purchase; validUntilTimestampMsec is 0 when it is not valid.
    /// </summary>
    public class GooglePlaySubscription
    {
        public long validUntilTimestampMsec { get; set; }
    }
}
