/*
 * Converts links through the Firebase Dynamic Links service: a long link is posted as JSON to get
 * a short one, and a short link is turned back into a long one by reading the Location header of
 * its redirect, which is not followed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using ModernHttpClient;
using Xamarin.Forms;


namespace ZalleTo
{
    public static class FirebaseClient
    {
        private static string AppId = "YOUR_FIREBASE_APP_ID";
        private static string ApiKey = "YOUR_FIREBASE_API_KEY";

        public static async Task<string> getShortenedLink(string longLink)
        {
            // The endpoint can be overridden by the ZALLETO_SHORTLINKS_URL environment variable;
            // the API key is appended either way.
            string apiLink = (System.Environment.GetEnvironmentVariable("ZALLETO_SHORTLINKS_URL") ?? "https://firebasedynamiclinks.googleapis.com/v1/shortLinks") + "?key=" + ApiKey;
            string contentType = "application/json";

            HttpClient client = new HttpClient(new NativeMessageHandler());
            JObject postJson = new JObject();
            postJson.Add("longDynamicLink", longLink);

            string responseString = client.PostAsync(apiLink, new StringContent(postJson.ToString(), Encoding.UTF8, contentType)).Result.Content.ReadAsStringAsync().Result;
            JObject responseJson = JObject.Parse(responseString);
            // Yields null if the response JSON has no shortLink field.
            return (string)responseJson["shortLink"];
        }

        public static async Task<string> getLongLink(string shortLink)
        {
            ModernHttpClient.NativeMessageHandler handler = new NativeMessageHandler();
            // Auto-redirect is off so the redirect response itself, with its Location header, is
            // returned.
            handler.AllowAutoRedirect = false;
            HttpClient client = new HttpClient(handler);

            string longLink = client.GetAsync(shortLink).Result.Headers.Location.ToString();
            return longLink;
        }
    }
}
