/*
 * Builds and sends HTTP requests to a set of backend services whose base URLs depend on a host
 * setting read from configuration. A caller constructs an ApiClient for a Service and an endpoint
 * path: GET with no body, POST with an object serialized to JSON, or POST with a raw stream. The
 * caller may then append path segments and query pairs and calls Invoke, which composes the final
 * URI, picks a timeout from the endpoint, adds authorization headers and blocks until the response
 * body arrives. Authorized calls first go through RequestToken, which keeps an access token and
 * its expiry in fields on API and fetches a new token from the Auth service once that expiry has
 * passed. Every instance shares one static HttpClient, created on the first construction, so its
 * proxy and default headers are fixed for the rest of the process. MemoryStreamJsonConverter lets
 * MemoryStream members travel in JSON as byte arrays.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Net.Http.Headers;
using System.Net;
using ModernHttpClient;


namespace ZalleTo
{
    /// <summary>
    /// Builds one HTTP call: pick a service and a relative path, optionally add path segments and
    /// query parameters, then call Invoke to get the response body as a string.
    /// </summary>
    public class ApiClient
    {
        /// <summary>
        /// Read once when the type is first used; a missing or misspelled "host" config value makes
        /// Enum.Parse throw, and the type initializer fails for every later use of ApiClient.
        /// </summary>
        private static readonly HostType Host = (HostType)Enum.Parse(typeof(HostType), Config.Get("host"));
        /// <summary>
        /// Read once at type initialization. Init compares it with LocalIp.None to decide whether
        /// to route through a proxy, and otherwise joins it with ":" and API.ProxyPort to build the
        /// proxy Uri, so the value must form an absolute URI once the port is appended.
        /// </summary>
        private static readonly string DevIP = Config.Get("devip");
        /// <summary>
        /// Domains for the Live host. Each ends in "/", so GetBaseUrl can append a ServiceUri
        /// prefix or, for Auth and Web, an endpoint directly.
        /// </summary>
        public static class HostLive
        {
            public static readonly string Api = "https://api3.solverapp.example/";
            public static readonly string Solver = "https://solver3.solverapp.example/";
            public static readonly string Topics = "https://topics3.solverapp.example/";
            public static readonly string Data = "https://wcf3.solverapp.example/";
            /// <summary>
            /// Auth and Web point at the same domain on Live, so token requests and web-hosted
            /// services reach one host.
            /// </summary>
            public static readonly string Auth = "https://www.solverapp.example/";
            public static readonly string Web = "https://www.solverapp.example/";
            public static readonly string Chat = "http://chatbot.solverapp.example/";
        }
        /// <summary>
        /// One TestDomains set per test host. GetBaseUrl maps Test3 to Default, QATest1 through
        /// QATest6 to QA1 through QA6, and TestSolver to Solver.
        /// </summary>
        public static class HostTest
        {
            /// <summary>
            /// Used when Host is Test3. Api and Solver share one domain in this set, as they do in
            /// every QA set below.
            /// </summary>
            public static readonly TestDomains Default = new TestDomains
            {
                Api = "https://testapi3.solverapp.example/",
                Solver = "https://testapi3.solverapp.example/",
                Topics = "https://testsolver3.solverapp.example/",
                Data = "https://testwcf3.solverapp.example/",
                Auth = "https://test3.solverapp.example/",
                Web = "https://test3.solverapp.example/",
                Chat = "https://testchatbot.solverapp.example"
            };
            /// <summary>
            /// Each QA set follows the same pattern, with the QA number inside every domain; only
            /// the fields GetBaseUrl reads (Web, Solver, Data, Auth) affect requests.
            /// </summary>
            public static readonly TestDomains QA1 = new TestDomains
            {
                Api = "https://qatest1api.solverapp.example/",
                Solver = "https://qatest1api.solverapp.example/",
                Topics = "https://qatest1solver.solverapp.example/",
                Data = "https://qatest1wcf.solverapp.example/",
                Auth = "https://qatest1.solverapp.example/",
                Web = "https://qatest1.solverapp.example/",
                Chat = "https://qatest1chatbot.solverapp.example"
            };
            public static readonly TestDomains QA2 = new TestDomains
            {
                Api = "https://qatest2api.solverapp.example/",
                Solver = "https://qatest2api.solverapp.example/",
                Topics = "https://qatest2solver.solverapp.example/",
                Data = "https://qatest2wcf.solverapp.example/",
                Auth = "https://qatest2.solverapp.example/",
                Web = "https://qatest2.solverapp.example/",
                Chat = "https://qatest2chatbot.solverapp.example"
            };
            public static readonly TestDomains QA3 = new TestDomains
            {
                Api = "https://qatest3api.solverapp.example/",
                Solver = "https://qatest3api.solverapp.example/",
                Topics = "https://qatest3solver.solverapp.example/",
                Data = "https://qatest3wcf.solverapp.example/",
                Auth = "https://qatest3.solverapp.example/",
                Web = "https://qatest3.solverapp.example/",
                Chat = "https://qatest3chatbot.solverapp.example"
            };
            public static readonly TestDomains QA4 = new TestDomains
            {
                Api = "https://qatest4api.solverapp.example/",
                Solver = "https://qatest4api.solverapp.example/",
                Topics = "https://qatest4solver.solverapp.example/",
                Data = "https://qatest4wcf.solverapp.example/",
                Auth = "https://qatest4.solverapp.example/",
                Web = "https://qatest4.solverapp.example/",
                Chat = "https://qatest4chatbot.solverapp.example"
            };
            public static readonly TestDomains QA5 = new TestDomains
            {
                Api = "https://qatest5api.solverapp.example/",
                Solver = "https://qatest5api.solverapp.example/",
                Topics = "https://qatest5solver.solverapp.example/",
                Data = "https://qatest5wcf.solverapp.example/",
                Auth = "https://qatest5.solverapp.example/",
                Web = "https://qatest5.solverapp.example/",
                Chat = "https://qatest5chatbot.solverapp.example"
            };
            public static readonly TestDomains QA6 = new TestDomains
            {
                Api = "https://qatest6api.solverapp.example/",
                Solver = "https://qatest6api.solverapp.example/",
                Topics = "https://qatest6solver.solverapp.example/",
                Data = "https://qatest6wcf.solverapp.example/",
                Auth = "https://qatest6.solverapp.example/",
                Web = "https://qatest6.solverapp.example/",
                Chat = "https://qatest6chatbot.solverapp.example"
            };
            /// <summary>
            /// Used when Host is TestSolver. Chat is not set here, so it stays null, which
            /// GetBaseUrl never reads.
            /// </summary>
            public static readonly TestDomains Solver = new TestDomains
            {
                Api = "https://solverdevapi.solverapp.example/",
                Solver = "https://solverdevapi.solverapp.example/",
                Topics = "https://solverdevsolver.solverapp.example/",
                Data = "https://solverdevwcf.solverapp.example/",
                Auth = "https://solverdev.solverapp.example/",
                Web = "https://solverdev.solverapp.example/"
            };
        }
        /// <summary>
        /// Localhost ports used when Host is Local; the port numbers must match the locally running
        /// services.
        /// </summary>
        private static class HostLocal
        {
            public static readonly string Api = "http://localhost:57293/";
            public static readonly string Solver = "http://localhost:50990/";
            /// <summary>
            /// Static field initializers run in textual order, so Topics copies Solver only because
            /// Solver is declared above it; moving this line higher would leave Topics null.
            /// </summary>
            public static readonly string Topics = Solver;
            /// <summary>
            /// Web and Auth share port 50759, so token calls and all Web-domain services go to the
            /// same local server.
            /// </summary>
            public static readonly string Web = "http://localhost:50759/";
            public static readonly string Data = "http://localhost:53237/";
            public static readonly string Auth = "http://localhost:50759/";
            public static readonly string Chat = "http://localhost:49908";
        }
        /// <summary>
        /// Path prefixes that GetBaseUrl appends to a domain. The Local* entries go after the Web
        /// domain; Solver goes after the Solver domain for Topics, and DataLegacy goes after the
        /// Data domain.
        /// </summary>
        private static class ServiceUri
        {
            public static readonly string LocalApi = "localapi/";
            public static readonly string LocalApiUser = "localapiuser/";
            public static readonly string LocalData = "localdata/";
            public static readonly string LocalSolver = "localsolver/";
            public static readonly string LocalBlob = "localblob/";

            public static readonly string ApiGeneral = "api/";
            public static readonly string ApiUser = "apiuser/";
            public static readonly string Blob = "BlobService.svc/";
            public static readonly string Solver = "solver/";
            public static readonly string Data = "data/";
            public static readonly string DataLegacy = "Dataservice.svc/rest/";
        }
        /// <summary>
        /// Relative paths that callers pass as the uri argument, appended after the base URL.
        /// Whether an entry ends in "/" matters twice: Invoke strips one trailing "/" before adding
        /// path segments, and GetTimeout matches these exact suffixes against the composed base
        /// URI.
        /// </summary>
        public static class Endpoint
        {
            /// <summary>
            /// GetTimeout gives any URI ending in this value the alive timeout, 5 seconds remotely
            /// or 30 locally.
            /// </summary>
            public static readonly string Alive = "alive/";
            public static readonly string AnonymousUser = "anonymousUser/";
            public static readonly string SignUp = "signUp/";
            public static readonly string SignIn = "signIn/";
            public static readonly string SignInFB = "signInFB/";
            public static readonly string SignInFacebook = "signInFacebook/";
            public static readonly string SignInGoogle = "signInGoogle/";
            public static readonly string SignInApple = "signInApple/";
            public static readonly string ForgotPassword = "forgotPassword/";
            public static readonly string SolutionFeedback = "solutionFeedback/";
            public static readonly string SubscribeApps = "subscribeApps/";
            public static readonly string SubscribeAppsAnonymous = "subscribeAppsAnonymous/";
            public static readonly string GetGlossaryDefinition = "getGlossaryDefinition/";
            /// <summary>
            /// Gets the 60-second UploadOcrTimeout through the suffix match in GetTimeout.
            /// </summary>
            public static readonly string UploadOCRImage = "uploadOCR/";
            /// <summary>
            /// Not matched in GetTimeout, so blob uploads use the 20-second default.
            /// </summary>
            public static readonly string UploadBlobImage = "uploadBlobStream";
            public static readonly string UpdateEmailSettings = "updateEmailSettings/";
            public static readonly string SaveOrder = "saveOrder";
            public static readonly string SaveUser = "saveUser";
            public static readonly string UpdatePasswordSettings = "updatePasswordSettings/";
            public static readonly string CancelSubscription = "cancelSubscription/";
            public static readonly string CancelGoogleSubscriptionFromApp = "cancelGoogleSubscriptionFromAppAuth";
            public static readonly string GetAllExamples = "getAllExamples";
            public static readonly string GenerateExample = "generateExample";
            public static readonly string ClickMoreSteps = "clickMoreSteps/";
            public static readonly string RefreshUserState = "refreshUserStateAuth/";
            public static readonly string GetUserByID = "getUserByID/";
            /// <summary>
            /// Gets the 60-second ReceiptValidationTimeout. ValidateAmazonReceipt below has no
            /// suffix case and uses the 20-second default.
            /// </summary>
            public static readonly string ValidateIosReceipt = "validateIOSReceiptNew/";
            public static readonly string ValidateAmazonReceipt = "validateAmazonReceipt/";
            public static readonly string AddTopicAbandon = "addTopicAbandon/";
            public static readonly string TopicSurvey = "saveTopicSurvey/";
            /// <summary>
            /// Used only by the token constructor with Service.Auth. On Live this gives
            /// HostLive.Auth + "GetOAuthToken", which GetTimeout matches to TokenTimeout (3 seconds
            /// remotely).
            /// </summary>
            public static readonly string Token = "GetOAuthToken";
            public static readonly string ClearMessageHistory = "clearMessageHistory/";
            public static readonly string LogError = "logError/";
            public static readonly string RequestFbLogin = "RequestFbLogin";
            public static readonly string RequestFbProfile = "RequestFbProfile";
            public static readonly string RequestFbProfileSimple = "RequestFbProfileSimple";
            public static readonly string ClickAppReview = "clickAppReview/";
            public static readonly string GetAppsReviewClick = "getAppReviewClick/";
            public static readonly string addiOSAttribution = "addiOSAttribution";
            public static readonly string ChatBotEditor = "editor/";
            public static readonly string AddAppInvite = "addAppInvite/";
            public static readonly string AddAppInviteReceiptRequest = "addAppInviteReceipt";
            public static readonly string GetCreditsForUser = "getCreditInfoForUser/";
            public static readonly string UpdateAnonymousSubscriber = "updateAnonymousSubscriberRevisedRequest";
            public static readonly string SaveProblem = "saveProblem/";
            public static readonly string GetProblem = "getProblem/";

            public static readonly string Log = "AppsLog";
        }

        /// <summary>
        /// Null until the first instance runs Init. After that, every ApiClient sends through this
        /// one client and its default headers.
        /// </summary>
        private static HttpClient Client { get; set; }
        /// <summary>
        /// In seconds. GetTimeout uses it for any endpoint that does not match one of its suffix
        /// cases.
        /// </summary>
        private static readonly int DefaultTimeout = 20;
        /// <summary>
        /// The local host gets longer alive and token timeouts than remote hosts (30 and 20 seconds
        /// against 5 and 3).
        /// </summary>
        private static readonly int AliveTimeout = Host == HostType.Local ? 30 : 5;
        private static readonly int TokenTimeout = Host == HostType.Local ? 20 : 3;
        /// <summary>
        /// In seconds, chosen in GetTimeout when the URI ends with the OCR upload endpoint.
        /// </summary>
        private static readonly int UploadOcrTimeout = 60;
        /// <summary>
        /// In seconds, chosen only for the iOS receipt endpoint.
        /// </summary>
        private static readonly int ReceiptValidationTimeout = 60;
        /// <summary>
        /// Copied into every OauthCredentials as clientID; apiSecret below becomes its secret.
        /// </summary>
        private static string apiUser = "YOUR_API_USER";
        private static string apiSecret = "YOUR_API_SECRET";
        /// <summary>
        /// Added once as the app-key default header on the shared HttpClient.
        /// </summary>
        private static string frontEndSecret = "YOUR_APP_KEY";
        /// <summary>
        /// Set to "GET" or "POST" by the constructors. The switch in Invoke treats any other value
        /// as GET, and only "POST" attaches a body.
        /// </summary>
        private string Method { get; set; }
        /// <summary>
        /// Path segments, already URL-encoded by AddGetData. Invoke joins them with "/" in the
        /// order they were added.
        /// </summary>
        private List<String> GetData { get; set; }
        /// <summary>
        /// Query pairs stored unencoded. Invoke writes them in the dictionary's enumeration order.
        /// </summary>
        private Dictionary<string, string> QueryData { get; set; }
        /// <summary>
        /// JSON or empty string body for POST. Invoke sends it in preference to PayloadStream.
        /// </summary>
        private StringContent Payload { get; set; }
        private StreamContent PayloadStream { get; set; }
        /// <summary>
        /// Base URL plus endpoint, fixed in Init. Invoke builds from a local copy, so calling
        /// Invoke again does not stack segments or query strings onto this value.
        /// </summary>
        private string RequestUri { get; set; }
        /// <summary>
        /// When true, Invoke resends once after an exception from the send step, but not after an
        /// unsuccessful status code.
        /// </summary>
        private bool RetryOnFail { get; set; }

        /// <summary>
        /// GET request with no body; segments and query parameters can be added before Invoke.
        /// </summary>
        public ApiClient(Service service, string uri, bool retryonfail = true)
        {
            RetryOnFail = retryonfail;
            Method = "GET";
            Init(service, uri);
        }
        /// <summary>
        /// POST with a JSON body. useMicrosoftDate switches Json.NET to the "\/Date(ticks)\/" date
        /// form for servers that expect it; otherwise dates use Json.NET's default ISO format.
        /// </summary>
        public ApiClient(Service service, string uri, object postData, bool useMicrosoftDate = false, bool retryonfail = true)
        {
            RetryOnFail = retryonfail;
            var settings = new JsonSerializerSettings();
            if (useMicrosoftDate)
            {
                settings.DateFormatHandling = DateFormatHandling.MicrosoftDateFormat;
            }

            // A null postData still yields a body object, an empty StringContent, so the request
            // carries content of length zero.
            if (postData == null)
            {
                Payload = new StringContent("");
            }
            else
            {
                try
                {
                    // Serialized as UTF-8 with the application/json content type, which the server
                    // sees as the request's Content-Type.
                    Payload = new StringContent(JsonConvert.SerializeObject(postData, settings), Encoding.UTF8, "application/json");
                }
                catch (Exception)
                {
                }
            }
            Method = "POST";
            Init(service, uri);
        }

        /// <summary>
        /// POST with a raw binary body. StreamContent reads from the stream's current position at
        /// send time, so bytes before that position are not sent.
        /// </summary>
        public ApiClient(Service service, string uri, MemoryStream streamData, string filename = "", bool retryonfail = true)
        {
            RetryOnFail = retryonfail;
            PayloadStream = new StreamContent(streamData);
            PayloadStream.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            // The filename travels as a custom "name" header on the content, not as a multipart
            // form field.
            PayloadStream.Headers.Add("name", filename);
            Method = "POST";
            Init(service, uri);
        }

        /// <summary>
        /// Token request: posts the client credentials as JSON to the Auth service's token
        /// endpoint, with no Authorization header.
        /// </summary>
        public ApiClient(ApiClient.OauthCredentials postData)
        {
            // Default settings with no date-format override.
            var settings = new JsonSerializerSettings();
            var contentData = JsonConvert.SerializeObject(postData, settings);
            Payload = new StringContent(contentData, Encoding.UTF8, "application/json");
            Method = "POST";
            // The token call always targets the Auth domain with no service prefix, giving Auth
            // base + "GetOAuthToken".
            Init(Service.Auth, Endpoint.Token);
        }

        /// <summary>
        /// Returns true when a token is still held or a new one was fetched; on any failure it
        /// clears the token, sets the expiry to DateTime.MinValue so the next call tries again, and
        /// returns false.
        /// </summary>
        public static bool RequestToken()
        {
            // A stored token counts as valid while its expiry is in the future. DateTime.MinValue,
            // the value set on failure, always forces a new fetch.
            if (API.tokenExpiration < DateTime.Now)
            {
                try
                {
                    // A new OauthCredentials is built on every refresh, so the version field
                    // reflects Globals.GetVersion at that moment.
                    var tokenCall = new ApiClient(new OauthCredentials());
                    // Invoke(false) keeps this call from recursing back into RequestToken.
                    API.accessToken = tokenCall.Invoke(false);
                    // The expiry is fixed at four minutes from now on the client side, whatever
                    // lifetime the server grants.
                    API.tokenExpiration = DateTime.Now.AddMinutes(4);
                }
                catch (Exception)
                {
                    API.accessToken = "";
                    API.tokenExpiration = DateTime.MinValue;
                    return false;
                }

            }
            // Reached when the token was still valid or a refresh succeeded. Invoke attaches the
            // bearer header only after this returns true.
            return true;


        }

        /// <summary>
        /// The base URL is resolved per instance, but the shared HttpClient is created only once
        /// and reused by every ApiClient.
        /// </summary>
        void Init(Service service, string uri)
        {
            // If GetBaseUrl returns "", as it does for Service.Chat, RequestUri is left as the
            // bare endpoint. Sending that relative URI with the shared client, which has no
            // BaseAddress, fails in Invoke.
            RequestUri = GetBaseUrl(service) + uri;
            // Each instance gets its own segment list and query dictionary, so nothing leaks
            // between calls that share the static client.
            GetData = new List<String>();
            QueryData = new Dictionary<string, string>();
            // The handler, proxy and default headers are configured only on this first creation; a
            // later change to DevIP or the header values would not reach the existing client.
            if (Client == null)
            {
                // NativeMessageHandler from ModernHttpClient sends requests through the platform's
                // native HTTP stack instead of the managed one.
                var httpHandler = new NativeMessageHandler();
                // When a dev IP is configured, all traffic goes through a proxy on port 8888 of
                // that address.
                if ((DevIP != LocalIp.None))
                {
                    httpHandler.Proxy = new WebProxy(new Uri(DevIP + ":" + API.ProxyPort));
                    httpHandler.UseProxy = true;

                }
                Client = new HttpClient(httpHandler);
                // The Connection header is cleared and then set to keep-alive, so connections can
                // be reused across calls.
                Client.DefaultRequestHeaders.Connection.Clear();
                Client.DefaultRequestHeaders.ConnectionClose = false;
                Client.DefaultRequestHeaders.Connection.Add("keep-alive");
                // Default headers are set once on the shared client, so every request carries the
                // app-key header.
                Client.DefaultRequestHeaders.Add("app-key", frontEndSecret);
            }


        }

        /// <summary>
        /// Segments are appended after the endpoint in call order. For example, an endpoint
        /// "getProblem/" with AddGetData("a b") gives ".../getProblem/a+b", because
        /// WebUtility.UrlEncode turns a space into "+".
        /// </summary>
        public void AddGetData(string val)
        {
            // Path segments are URL-encoded here, unlike query values, which AddQueryParam stores
            // as given.
            GetData.Add(WebUtility.UrlEncode(val));
        }

        /// <summary>
        /// Values are written into the query string as given, so a value holding "&amp;", "=" or a
        /// space must be encoded by the caller. For example, ("q", "x&amp;y") would reach the
        /// server as q=x plus a separate parameter y.
        /// </summary>
        public void AddQueryParam(string name, string val)
        {
            // Dictionary.Add throws on a duplicate name, so each query parameter can be added only
            // once per instance.
            QueryData.Add(name, val);
        }

        /// <summary>
        /// Composes the URI from RequestUri, GetData and QueryData, then sets the timeout and
        /// headers, sends, and returns the body. Pass authorize = false to skip the token check and
        /// the auth headers. retry counts resend attempts; callers start it at 0.
        /// </summary>
        public string Invoke(bool authorize = true, int retry = 0)
        {
            HttpRequestMessage request;
            HttpResponseMessage response = null;

            // Work on a copy so that RequestUri stays unchanged between calls.
            string invocationUri = RequestUri;

            // The timeout is chosen from the base URI, before path segments or a query string are
            // added, so it is matched on the endpoint suffix.
            var timeout = GetTimeout(invocationUri);

            // With segments present, exactly one trailing "/" is removed and each segment is
            // prefixed with "/". For example, ".../getProblem/" with segments "42" and "x" becomes
            // ".../getProblem/42/x".
            if (GetData.Count > 0)
            {
                if (invocationUri.EndsWith("/"))
                {
                    invocationUri = invocationUri.Substring(0, (invocationUri.Length - 1));
                }
                foreach (var item in GetData)
                {
                    invocationUri = invocationUri + "/" + item;
                }
            }
            // The query string is added after any path segments, so a URI takes the form
            // base/endpoint/segments?pairs.
            if (QueryData.Count > 0)
            {
                invocationUri += "?";
                foreach (var item in QueryData)
                {
                    // Every pair after the first gets an "&": {a=1, b=2} gives "?a=1&b=2".
                    if (invocationUri.Substring(invocationUri.Length - 1) != "?")
                        invocationUri += "&";
                    invocationUri = invocationUri + item.Key + "=" + item.Value;
                }
            }


            // Method was set by a constructor. The default case sends GET for any other value.
            switch (Method)
            {
                case "GET":
                    request = new HttpRequestMessage(HttpMethod.Get, invocationUri);
                    break;
                case "POST":
                    request = new HttpRequestMessage(HttpMethod.Post, invocationUri);
                    break;
                default:
                    request = new HttpRequestMessage(HttpMethod.Get, invocationUri);
                    break;

            }

            // The timeout is stored as a request property and enforced by the send below; the
            // HttpClient's own Timeout is left unchanged.
            request.Properties["RequestTimeout"] = timeout;

            // Unauthorized calls skip both the bearer token and the user "tok" header.
            if (authorize)
            {
                // May itself make a blocking network call to the Auth service before this request
                // is built.
                var result = RequestToken();
                if (result == false)
                {
                    // Raised before anything is sent, and outside the try below, so a token
                    // failure is never retried here.
                    throw new Exception("Token Authoriztion Server Unavailable");
                }
                if (API.accessToken != "")
                {
                    // The bearer value is the whole token response body exactly as Invoke returned
                    // it, with no JSON parsing.
                    request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", API.accessToken);
                }

                // The user's own token goes in a separate "tok" header, alongside the app-level
                // bearer token.
                UserStateDTO ustate = UserStateDTO.getLocal();
                // The "tok" header is added only when a local user state exists and holds a
                // non-empty token; anonymous calls carry only the bearer token.
                if (ustate != null && !string.IsNullOrEmpty(ustate.token))
                {
                    request.Headers.Add("tok", ustate.token);
                }

            }
            try
            {
                // The JSON payload takes precedence; the stream is sent only when no string
                // payload exists.
                if ((Method == "POST") && (Payload != null))
                {
                    request.Content = Payload;
                }
                else if ((Method == "POST") && (PayloadStream != null))
                {
                    request.Content = PayloadStream;
                }
                // The CancellationTokenSource cancels the send once the chosen timeout has passed.
                // That cancellation is thrown as an exception through .Result and reaches the
                // catch below like any network error.
                var resp = Client.SendAsync(request, new System.Threading.CancellationTokenSource(timeout).Token);

                // Blocks on .Result, so the calling thread waits for the response; failures
                // surface wrapped in an AggregateException.
                response = resp.Result;

            }
            catch (Exception e)
            {
                // A call made with retryonfail is sent once more before the failure goes up.
                if (RetryOnFail && retry == 0)
                {
                    // The retry reruns the whole method: it rebuilds the URI and request, checks
                    // the token again, and reuses the same content object. With retry = 1, a
                    // second failure reaches the throw below instead of recursing again.
                    return Invoke(authorize, retry + 1);
                }
                // Rethrows the caught exception to the caller. After a timeout or network failure
                // this is usually an AggregateException from .Result.
                throw e;

            }
            // Any non-2xx status becomes an exception carrying the status code and reason phrase.
            if (!response.IsSuccessStatusCode)
            {
                // This check sits outside the try, so an error status is never retried, even when
                // RetryOnFail is true.
                throw new Exception("Api request was not successful: " + response.StatusCode.ToString() + " " + response.ReasonPhrase);
            }

            // Also blocks on .Result. The body is returned as a string, with no status or headers.
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Maps a service to its base URL for the configured host; Service.Chat has no case, and an
        /// unmatched host or service yields "".
        /// </summary>
        internal static string GetBaseUrl(Service service)
        {
            string baseUrl = "";

            switch (service)
            {
                // Most services share the host's Web domain and differ only by path prefix; Topics
                // and DataLegacy use the Solver and Data domains.
                case Service.ApiGeneral:
                    if ((Host == HostType.Live))
                    {
                        baseUrl = HostLive.Web + ServiceUri.LocalApi;
                    }
                    else if (Host == HostType.Test3)
                    {
                        baseUrl = HostTest.Default.Web + ServiceUri.LocalApi;
                    }
                    else if (Host == HostType.QATest1)
                    {
                        baseUrl = HostTest.QA1.Web + ServiceUri.LocalApi;
                    }
                    else if (Host == HostType.QATest2)
                    {
                        baseUrl = HostTest.QA2.Web + ServiceUri.LocalApi;
                    }
                    else if (Host == HostType.QATest3)
                    {
                        baseUrl = HostTest.QA3.Web + ServiceUri.LocalApi;
                    }
                    else if (Host == HostType.QATest4)
                    {
                        baseUrl = HostTest.QA4.Web + ServiceUri.LocalApi;
                    }
                    else if (Host == HostType.QATest5)
                    {
                        baseUrl = HostTest.QA5.Web + ServiceUri.LocalApi;
                    }
                    else if (Host == HostType.QATest6)
                    {
                        baseUrl = HostTest.QA6.Web + ServiceUri.LocalApi;
                    }
                    else if (Host == HostType.TestSolver)
                    {
                        baseUrl = HostTest.Solver.Web + ServiceUri.LocalApi;
                    }
                    else if (Host == HostType.Local)
                    {
                        baseUrl = HostLocal.Web + ServiceUri.LocalApi;
                    }
                    break;
                // The enum aliases Api, Syvilin and subscriptions have the same value as ApiUser,
                // so they land in this case.
                case Service.ApiUser:
                    if ((Host == HostType.Live))
                    {
                        baseUrl = HostLive.Web + ServiceUri.LocalApiUser;
                    }
                    else if (Host == HostType.Test3)
                    {
                        baseUrl = HostTest.Default.Web + ServiceUri.LocalApiUser;
                    }
                    else if (Host == HostType.QATest1)
                    {
                        baseUrl = HostTest.QA1.Web + ServiceUri.LocalApiUser;
                    }
                    else if (Host == HostType.QATest2)
                    {
                        baseUrl = HostTest.QA2.Web + ServiceUri.LocalApiUser;
                    }
                    else if (Host == HostType.QATest3)
                    {
                        baseUrl = HostTest.QA3.Web + ServiceUri.LocalApiUser;
                    }
                    else if (Host == HostType.QATest4)
                    {
                        baseUrl = HostTest.QA4.Web + ServiceUri.LocalApiUser;
                    }
                    else if (Host == HostType.QATest5)
                    {
                        baseUrl = HostTest.QA5.Web + ServiceUri.LocalApiUser;
                    }
                    else if (Host == HostType.QATest6)
                    {
                        baseUrl = HostTest.QA6.Web + ServiceUri.LocalApiUser;
                    }
                    else if (Host == HostType.TestSolver)
                    {
                        baseUrl = HostTest.Solver.Web + ServiceUri.LocalApiUser;
                    }
                    else if (Host == HostType.Local)
                    {
                        baseUrl = HostLocal.Web + ServiceUri.LocalApiUser;
                    }
                    break;
                // Service.Solver uses the Web domain with the "localsolver/" prefix, not the
                // Solver domain; only Topics goes to the Solver domain.
                case Service.Solver:
                    if ((Host == HostType.Live))
                    {
                        baseUrl = HostLive.Web + ServiceUri.LocalSolver;
                    }
                    else if (Host == HostType.Test3)
                    {
                        baseUrl = HostTest.Default.Web + ServiceUri.LocalSolver;
                    }
                    else if (Host == HostType.QATest1)
                    {
                        baseUrl = HostTest.QA1.Web + ServiceUri.LocalSolver;
                    }
                    else if (Host == HostType.QATest2)
                    {
                        baseUrl = HostTest.QA2.Web + ServiceUri.LocalSolver;
                    }
                    else if (Host == HostType.QATest3)
                    {
                        baseUrl = HostTest.QA3.Web + ServiceUri.LocalSolver;
                    }
                    else if (Host == HostType.QATest4)
                    {
                        baseUrl = HostTest.QA4.Web + ServiceUri.LocalSolver;
                    }
                    else if (Host == HostType.QATest5)
                    {
                        baseUrl = HostTest.QA5.Web + ServiceUri.LocalSolver;
                    }
                    else if (Host == HostType.QATest6)
                    {
                        baseUrl = HostTest.QA6.Web + ServiceUri.LocalSolver;
                    }
                    else if (Host == HostType.TestSolver)
                    {
                        baseUrl = HostTest.Solver.Web + ServiceUri.LocalSolver;
                    }
                    else if (Host == HostType.Local)
                    {
                        baseUrl = HostLocal.Web + ServiceUri.LocalSolver;
                    }
                    break;
                // Topics is the one case that uses a Solver domain, combined with the "solver/"
                // prefix.
                case Service.Topics:
                    if ((Host == HostType.Live))
                    {
                        baseUrl = HostLive.Solver + ServiceUri.Solver;
                    }
                    else if (Host == HostType.Test3)
                    {
                        baseUrl = HostTest.Default.Solver + ServiceUri.Solver;
                    }
                    else if (Host == HostType.QATest1)
                    {
                        baseUrl = HostTest.QA1.Solver + ServiceUri.Solver;
                    }
                    else if (Host == HostType.QATest2)
                    {
                        baseUrl = HostTest.QA2.Solver + ServiceUri.Solver;
                    }
                    else if (Host == HostType.QATest3)
                    {
                        baseUrl = HostTest.QA3.Solver + ServiceUri.Solver;
                    }
                    else if (Host == HostType.QATest4)
                    {
                        baseUrl = HostTest.QA4.Solver + ServiceUri.Solver;
                    }
                    else if (Host == HostType.QATest5)
                    {
                        baseUrl = HostTest.QA5.Solver + ServiceUri.Solver;
                    }
                    else if (Host == HostType.QATest6)
                    {
                        baseUrl = HostTest.QA6.Solver + ServiceUri.Solver;
                    }
                    else if (Host == HostType.TestSolver)
                    {
                        baseUrl = HostTest.Solver.Solver + ServiceUri.Solver;
                    }
                    else if (Host == HostType.Local)
                    {
                        baseUrl = HostLocal.Solver + ServiceUri.Solver;

                    }
                    break;
                // Service.Data goes through the Web domain with "localdata/"; the separate Data
                // domains are reached only through DataLegacy.
                case Service.Data:
                    if ((Host == HostType.Live))
                    {
                        baseUrl = HostLive.Web + ServiceUri.LocalData;
                    }
                    else if (Host == HostType.Test3)
                    {
                        baseUrl = HostTest.Default.Web + ServiceUri.LocalData;
                    }
                    else if (Host == HostType.QATest1)
                    {
                        baseUrl = HostTest.QA1.Web + ServiceUri.LocalData;
                    }
                    else if (Host == HostType.QATest2)
                    {
                        baseUrl = HostTest.QA2.Web + ServiceUri.LocalData;
                    }
                    else if (Host == HostType.QATest3)
                    {
                        baseUrl = HostTest.QA3.Web + ServiceUri.LocalData;
                    }
                    else if (Host == HostType.QATest4)
                    {
                        baseUrl = HostTest.QA4.Web + ServiceUri.LocalData;
                    }
                    else if (Host == HostType.QATest5)
                    {
                        baseUrl = HostTest.QA5.Web + ServiceUri.LocalData;
                    }
                    else if (Host == HostType.QATest6)
                    {
                        baseUrl = HostTest.QA6.Web + ServiceUri.LocalData;
                    }
                    else if (Host == HostType.TestSolver)
                    {
                        baseUrl = HostTest.Solver.Web + ServiceUri.LocalData;
                    }
                    else if (Host == HostType.Local)
                    {
                        baseUrl = HostLocal.Web + ServiceUri.LocalData;
                    }
                    break;
                // Combines the Data domain with "Dataservice.svc/rest/". Locally that is port
                // 53237.
                case Service.DataLegacy:
                    if ((Host == HostType.Live))
                    {
                        baseUrl = HostLive.Data + ServiceUri.DataLegacy;
                    }
                    else if (Host == HostType.Test3)
                    {
                        baseUrl = HostTest.Default.Data + ServiceUri.DataLegacy;
                    }
                    else if (Host == HostType.QATest1)
                    {
                        baseUrl = HostTest.QA1.Data + ServiceUri.DataLegacy;
                    }
                    else if (Host == HostType.QATest2)
                    {
                        baseUrl = HostTest.QA2.Data + ServiceUri.DataLegacy;
                    }
                    else if (Host == HostType.QATest3)
                    {
                        baseUrl = HostTest.QA3.Data + ServiceUri.DataLegacy;
                    }
                    else if (Host == HostType.QATest4)
                    {
                        baseUrl = HostTest.QA4.Data + ServiceUri.DataLegacy;
                    }
                    else if (Host == HostType.QATest5)
                    {
                        baseUrl = HostTest.QA5.Data + ServiceUri.DataLegacy;
                    }
                    else if (Host == HostType.QATest6)
                    {
                        baseUrl = HostTest.QA6.Data + ServiceUri.DataLegacy;
                    }
                    else if (Host == HostType.TestSolver)
                    {
                        baseUrl = HostTest.Solver.Data + ServiceUri.DataLegacy;
                    }
                    else if (Host == HostType.Local)
                    {
                        baseUrl = HostLocal.Data + ServiceUri.DataLegacy;

                    }
                    break;
                // Auth gets the bare domain with no prefix, so the token endpoint is appended
                // right after the host's trailing slash.
                case Service.Auth:
                    if ((Host == HostType.Live))
                    {
                        baseUrl = HostLive.Auth;
                    }
                    else if (Host == HostType.Test3)
                    {
                        baseUrl = HostTest.Default.Auth;
                    }
                    else if (Host == HostType.QATest1)
                    {
                        baseUrl = HostTest.QA1.Auth;
                    }
                    else if (Host == HostType.QATest2)
                    {
                        baseUrl = HostTest.QA2.Auth;
                    }
                    else if (Host == HostType.QATest3)
                    {
                        baseUrl = HostTest.QA3.Auth;
                    }
                    else if (Host == HostType.QATest4)
                    {
                        baseUrl = HostTest.QA4.Auth;
                    }
                    else if (Host == HostType.QATest5)
                    {
                        baseUrl = HostTest.QA5.Auth;
                    }
                    else if (Host == HostType.QATest6)
                    {
                        baseUrl = HostTest.QA6.Auth;
                    }
                    else if (Host == HostType.TestSolver)
                    {
                        baseUrl = HostTest.Solver.Auth;
                    }
                    else if (Host == HostType.Local)
                    {
                        baseUrl = HostLocal.Auth;
                    }
                    break;
                // Bare Web domain. The aliases FacebookGraph and Mwscript share this case because
                // they equal Web.
                case Service.Web:
                    if (Host == HostType.Live)
                    {
                        baseUrl = HostLive.Web;
                    }
                    else if (Host == HostType.Test3)
                    {
                        baseUrl = HostTest.Default.Web;
                    }
                    else if (Host == HostType.QATest1)
                    {
                        baseUrl = HostTest.QA1.Web;
                    }
                    else if (Host == HostType.QATest2)
                    {
                        baseUrl = HostTest.QA2.Web;
                    }
                    else if (Host == HostType.QATest3)
                    {
                        baseUrl = HostTest.QA3.Web;
                    }
                    else if (Host == HostType.QATest4)
                    {
                        baseUrl = HostTest.QA4.Web;
                    }
                    else if (Host == HostType.QATest5)
                    {
                        baseUrl = HostTest.QA5.Web;
                    }
                    else if (Host == HostType.QATest6)
                    {
                        baseUrl = HostTest.QA6.Web;
                    }
                    else if (Host == HostType.TestSolver)
                    {
                        baseUrl = HostTest.Solver.Web;
                    }
                    else if (Host == HostType.Local)
                    {
                        baseUrl = HostLocal.Web;

                    }
                    break;
                // Blob goes through the Web domain with "localblob/", not through ServiceUri.Blob.
                case Service.Blob:
                    if ((Host == HostType.Live))
                    {
                        baseUrl = HostLive.Web + ServiceUri.LocalBlob;
                    }
                    else if (Host == HostType.Test3)
                    {
                        baseUrl = HostTest.Default.Web + ServiceUri.LocalBlob;
                    }
                    else if (Host == HostType.QATest1)
                    {
                        baseUrl = HostTest.QA1.Web + ServiceUri.LocalBlob;
                    }
                    else if (Host == HostType.QATest2)
                    {
                        baseUrl = HostTest.QA2.Web + ServiceUri.LocalBlob;
                    }
                    else if (Host == HostType.QATest3)
                    {
                        baseUrl = HostTest.QA3.Web + ServiceUri.LocalBlob;
                    }
                    else if (Host == HostType.QATest4)
                    {
                        baseUrl = HostTest.QA4.Web + ServiceUri.LocalBlob;
                    }
                    else if (Host == HostType.QATest5)
                    {
                        baseUrl = HostTest.QA5.Web + ServiceUri.LocalBlob;
                    }
                    else if (Host == HostType.QATest6)
                    {
                        baseUrl = HostTest.QA6.Web + ServiceUri.LocalBlob;
                    }
                    else if (Host == HostType.TestSolver)
                    {
                        baseUrl = HostTest.Solver.Web + ServiceUri.LocalBlob;
                    }
                    else if (Host == HostType.Local)
                    {
                        baseUrl = HostLocal.Web + ServiceUri.LocalBlob;
                    }
                    break;
            }
            // An empty string here means no case matched; Init still concatenates it with the
            // endpoint.
            return baseUrl;
        }

        /// <summary>
        /// The endpoint is matched by suffix, so any URI ending in "alive/" gets the alive timeout.
        /// DefaultTimeout gives 20 seconds otherwise.
        /// </summary>
        private static TimeSpan GetTimeout(string uri)
        {
            // TimeSpan(hours, minutes, seconds), so DefaultTimeout 20 gives 20 seconds.
            var timeout = new TimeSpan(0, 0, DefaultTimeout);
            // The match runs on the base URI before segments and query are added. For example,
            // Live Token yields ".../GetOAuthToken", which lands in the Token branch and gets 3
            // seconds.
            if(uri.EndsWith(Endpoint.Alive))
            {
                timeout = new TimeSpan(0, 0, AliveTimeout);
            }
            else if(uri.EndsWith(Endpoint.Token))
            {
                timeout = new TimeSpan(0, 0, TokenTimeout);
            }
            else if(uri.EndsWith(Endpoint.UploadOCRImage))
            {
                // Matches any URI ending in "uploadOCR/", whichever service it was built on.
                timeout = new TimeSpan(0, 0, UploadOcrTimeout);
            }
            else if(uri.EndsWith(Endpoint.ValidateIosReceipt))
            {
                timeout = new TimeSpan(0, 0, ReceiptValidationTimeout);
            }

            return timeout;
        }

        public enum Service
        {
            /// <summary>
            /// Values follow declaration order, from ApiGeneral = 0 to Chat = 9. The aliases below
            /// reuse existing values rather than adding new ones, so Service.Api == Service.ApiUser
            /// is true, and ToString on a shared value may print either name.
            /// </summary>
            ApiGeneral,
            ApiUser,
            Blob,
            Solver,
            Topics,
            Data,
            DataLegacy,
            Auth,
            Web,
            Chat,
            // The names the Android screens use
            Api = ApiUser,
            Syvilin = ApiUser,
            subscriptions = ApiUser,
            FacebookGraph = Web,
            Mwscript = Web
        }
        
        /// <summary>
        /// Serialized as the body of the token request; scopes is sent as an empty list.
        /// </summary>
        public class OauthCredentials
        {
            /// <summary>
            /// Json.NET serializes these public fields under their own names, so the token body has
            /// the keys clientID, secret, version and scopes.
            /// </summary>
            public string clientID;
            public string secret;
            public string version;
            public List<string> scopes;

            public OauthCredentials()
            {
                clientID = apiUser;
                secret = apiSecret;
                scopes = new List<String>();
                // Read from Globals.GetVersion each time a credentials object is built.
                version = Globals.GetVersion();
            }
        }
    }

    /// <summary>
    /// Plain holder for one test host's domains. Any field left out of an initializer stays null.
    /// </summary>
    public class TestDomains
    {
        public string Api;
        public string Solver;
        public string Topics;
        public string Data;
        public string Chat;
        public string Auth;
        public string Web;
    }

    /// <summary>
    /// Converts between a MemoryStream and a JSON byte array. CanConvert returns true for every
    /// type, so this should be attached only to MemoryStream members.
    /// </summary>
    public class MemoryStreamJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Json.NET reads byte arrays from base64 strings, the reverse of what WriteJson
            // produces below.
            var read = serializer.Deserialize<byte[]>(reader);
            if (read == null)
            {
                // A JSON null reads back as an empty stream, never as null.
                return new MemoryStream();
            }
            // A MemoryStream built on a byte array starts at position 0 and cannot grow beyond
            // that array.
            return new MemoryStream(read);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // ToArray copies the whole buffer, whatever the stream's current position.
            var bytes = ((MemoryStream)value).ToArray();
            // Written as a base64 string by Json.NET; for example, the bytes 1, 2, 3 become
            // "AQID".
            serializer.Serialize(writer, bytes);
        }
    }
}
