/*
 * Connects the app to its back-end services. Each public method builds a request object, sends it
 * through a new ApiClient for a chosen service and endpoint, and turns the reply into a response
 * DTO, an APIResult, a plain value or nothing. Most calls first stamp shared context onto the
 * request, read at call time from Config and the locally stored user state (anonUserId, userId,
 * version, subject, culture). Successful account calls write the returned user state back with
 * saveLocal, so later calls send the userId the server last returned. Failures are caught, logged
 * through Globals.LogException and reported as a failure status, except in methods with no try
 * block. The fire-and-forget methods run their request on Task.Run and return at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.IO;


namespace ZalleTo
{
    public static class API
    {

        public static string accessToken = "";
        public static DateTime tokenExpiration = DateTime.MinValue;
        public const int tokenLength = 5;
        /// <summary>
        /// Chosen once, when the class initialises. ZALLETO_HOST must hold an exact, case-sensitive
        /// HostType member name, because Enum.Parse throws on anything else. When the variable is
        /// unset, the host is Live.
        /// </summary>
        public static HostType Host = Environment.GetEnvironmentVariable("ZALLETO_HOST") is string host ? (HostType)Enum.Parse(typeof(HostType), host) : HostType.Live;
        /// <summary>
        /// Starts as LocalIp.None; init writes it into Config under "devip" on every start.
        /// </summary>
        public static string DevIp = LocalIp.None;
        public const string ViewportPort = "3000";
        public const string ProxyPort = "8888";
        /// <summary>
        /// While this is true, init overwrites any stored "host" with Host on every start. Only
        /// when it is false can a non-empty host already saved in Config survive.
        /// </summary>
        public static bool TurnOffEnvironmentSwitching = true;

        /// <summary>
        /// Built from HostType.ToString, so each entry is a member name that parses back with the
        /// same Enum.Parse used for Host; Live comes first.
        /// </summary>
        public static List<string> EnvironmentList = new List<string>()
        {
            HostType.Live.ToString(),
            HostType.Test3.ToString(),
            HostType.QATest1.ToString(),
            HostType.QATest2.ToString(),
            HostType.QATest3.ToString(),
            HostType.QATest4.ToString(),
            HostType.QATest5.ToString(),
            HostType.QATest6.ToString(),
            HostType.TestSolver.ToString(),
            HostType.Local.ToString(),
        };

        /// <summary>
        /// Startup sequence, called with the platform name. It resets history pages and writes
        /// platform, host and devip into Config. It then tries to recover a signed-in user through
        /// SyvilinUserDTO.migrateLocalToUserState. Finally, when online, it registers an anonymous
        /// id and refreshes the user state. Because it is async void, callers cannot await it, and
        /// code after the call may run before the migration and network steps finish.
        /// </summary>
        public static async void init(string platform)
        {
            Globals.ResetHistoryPages();
            Config.Set("platform", platform);
            // An empty "host" means nothing has been stored yet; TurnOffEnvironmentSwitching makes
            // the overwrite unconditional.
            if ((Config.Get("host") == "") || TurnOffEnvironmentSwitching)
            {
                Config.Set("host", Host.ToString());
            }
            Config.Set("devip", DevIp);
            Globals.capturetext = "";

            var userState = UserStateDTO.getLocal();
            try
            {
                // Migration is tried only when the user is not already signed in. Its result
                // replaces userState only when it is non-null and itself signed in. Any exception
                // leaves the local state as it was.
                if (!userState.isSignedIn())
                {
                    var migratedState = await SyvilinUserDTO.migrateLocalToUserState();
                    if ((migratedState != null) && migratedState.isSignedIn())
                    {
                        userState = migratedState;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // Both network steps are skipped when offline; anonUserId then stays empty, so
            // registration is tried again on a later call of init.
            if (DataSvcHelper.IsConnected())
            {
                // Registration only happens while no anonUserId is stored. After a Success reply,
                // anonymousUser stores one, and later calls of init skip this step.
                if (string.IsNullOrEmpty(Config.Get("anonUserId")))
                {
                    // This call is synchronous, so on success anonUserId is already stored when
                    // refreshUserState runs.
                    anonymousUser(new anonymousUserRequestData()
                    {
                        userId = userState.userId.ToString(),
                        sourcePath = Globals.GetDeviceName(),
                        device = Globals.GetDeviceString(),
                        culture = Globals.GetCulture()
                    });
                }
                userState.refreshUserState();
            }
        }

        /// <summary>
        /// Clears the stored SyvilinUserDTO, then saves one with a Google Play monthly subscription
        /// whose end date is one month after the local current time.
        /// </summary>
        public static void MockUser()
        {
            SyvilinUserDTO.deleteLocal();
            var user = new SyvilinUserDTO()
            {
                MWSubscriptionSource = SubscriptionSources.GooglePlay,
                MWSubscriptionType = SubscriptionTypes.Monthly,
                MWSubscriptionID = "11111111111111111111",
                MWSubscriptionEndDate = DateTime.Now.AddMonths(1)
            };
            user.saveLocal();
        }

        /// <summary>
        /// Checks that the server is reachable and that its reply looks plausible. The four
        /// characters starting at index 1 of the Alive reply are read as a year, and the server
        /// counts as alive only if that year is within one of the device's year. For a device year
        /// Y, a reply holding Y-1, Y or Y+1 gives true, while Y+2 gives false. A reply that is
        /// null, too short or not numeric throws inside the try, and that also gives false.
        /// </summary>
        public static bool isAlive()
        {
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiGeneral, ApiClient.Endpoint.Alive);
                var year = apiClient.Invoke();
                var currentYear = DateTime.Now.Year;
                var serverYear = Convert.ToInt32(year.Substring(1, 4));
                if ((serverYear <= currentYear + 1) && (serverYear >= currentYear - 1))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Posts the error report to the Web LogError endpoint. Any exception is swallowed, so
        /// reporting an error does not throw back into the caller.
        /// </summary>
        public static bool LoggedError(LoggedError err)
        {
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.Web, ApiClient.Endpoint.LogError, err, retryonfail:false);
                var res = apiClient.Invoke();
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Registers this device anonymously. On a Success reply it stores the server's AnonUserId
        /// in Config, where the other methods read it. The response stays local, so a failure is
        /// visible only through the logged exception.
        /// </summary>
        public static void anonymousUser(anonymousUserRequestData data)
        {
            var res = new AnonymousUserResponse();
            // Copies culture into incomingCulture, so the server receives the same culture under
            // both keys.
            data.incomingCulture = data.culture;
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiGeneral, ApiClient.Endpoint.AnonymousUser, data, retryonfail:false);
                var result = apiClient.Invoke();

                res = JsonConvert.DeserializeObject<AnonymousUserResponse>(result);
                if (res.status == ResponseStatuses.Success)
                {
                    Config.Set("anonUserId", res.AnonUserId);
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.anonymousUser", ex);
                res.status = ResponseStatuses.Failure;
                res.message = ResponseMessages.Failure;
                res.messageId = (int)MessageId.DataServiceError;
            }
        }

        /// <summary>
        /// Creates an account. It stamps the stored anonUserId and the app version onto the
        /// request. On Success it saves the returned user state locally and empties
        /// LastSubscriptionCheck, but unlike the sign-in methods it does not set signInMethod. Any
        /// exception, including a reply that is not valid JSON, becomes Failure with
        /// DataServiceError.
        /// </summary>
        public static UserStateResponse signUp(signInUpData data)
        {
            var res = new UserStateResponse();
            data.anonUserId = Config.Get("anonUserId");
            data.version = Globals.GetVersion();
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.SignUp, data, retryonfail:false);
                var result = apiClient.Invoke();

                res = JsonConvert.DeserializeObject<UserStateResponse>(result);

                if (res.status == ResponseStatuses.Success)
                {
                    res.userState.saveLocal();
                    Config.Set("LastSubscriptionCheck", "");
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.signUp", ex);
                res.status = ResponseStatuses.Failure;
                res.message = ResponseMessages.Failure;
                res.messageId = (int)MessageId.DataServiceError;
            }
            return res;
        }

        /// <summary>
        /// Email/password sign-in. On Success it records signInMethod as "Syvilin" and saves the
        /// user state, and it leaves LastSubscriptionCheck untouched. Errors map to SignInError
        /// rather than DataServiceError.
        /// </summary>
        public static UserStateResponse signIn(signInUpData data)
        {
            var res = new UserStateResponse();
            data.anonUserId = Config.Get("anonUserId");
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.SignIn, data, retryonfail:false);
                var result = apiClient.Invoke();

                res = JsonConvert.DeserializeObject<UserStateResponse>(result);

                // A ForgotPasswordAlreadyAuthenticated reply still has Success status, so callers
                // must check messageId to tell it apart; nothing is saved locally in that case.
                if ((res.status == ResponseStatuses.Success) && (res.messageId != (int)MessageId.ForgotPasswordAlreadyAuthenticated)) //if not login but email, just send to forgotPassword
                {
                    Config.Set("signInMethod", "Syvilin");
                    res.userState.saveLocal();
                }

                
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.signInUserState", ex);
                res.status = ResponseStatuses.Failure;
                res.message = ResponseMessages.Failure;
                res.messageId = (int)MessageId.SignInError;
            }
            return res;
        }

        /// <summary>
        /// Facebook sign-in by user token, as opposed to signInFB, which sends profile fields; both
        /// record signInMethod "Facebook". On an exception the catch sets only status and message,
        /// not messageId.
        /// </summary>
        public static UserStateResponse signInFacebook(signInFacebookData data)
        {
            var res = new UserStateResponse();
            data.anonUserId = Config.Get("anonUserId");
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.SignInFacebook, data, retryonfail:false);
                var result = apiClient.Invoke();

                res = JsonConvert.DeserializeObject<UserStateResponse>(result);
                if (res.status == ResponseStatuses.Success)
                {
                    Config.Set("signInMethod", "Facebook");
                    res.userState.saveLocal();
                    Config.Set("LastSubscriptionCheck", "");
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.signInFacebook", ex);
                res.status = ResponseStatuses.Failure;
                res.message = ResponseMessages.Failure;
            }
            return res;
        }

        /// <summary>
        /// Facebook sign-in carrying the Facebook id, names, email and subscription fields instead
        /// of a token. The flow is otherwise the same as signInFacebook.
        /// </summary>
        public static UserStateResponse signInFB(signInFBData data)
        {
            var res = new UserStateResponse();
            data.anonUserId = Config.Get("anonUserId");
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.SignInFB, data, retryonfail:false);
                var result = apiClient.Invoke();

                res = JsonConvert.DeserializeObject<UserStateResponse>(result);
                if (res.status == ResponseStatuses.Success)
                {
                    Config.Set("signInMethod", "Facebook");
                    res.userState.saveLocal();
                    Config.Set("LastSubscriptionCheck", "");
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.signInFB", ex);
                res.status = ResponseStatuses.Failure;
                res.message = ResponseMessages.Failure;
            }
            return res;
        }

        /// <summary>
        /// Google sign-in with the ID token. It follows the same save-on-Success flow and records
        /// signInMethod "Google".
        /// </summary>
        public static UserStateResponse signInGoogle(signInGoogleData data)
        {
            var res = new UserStateResponse();
            data.anonUserId = Config.Get("anonUserId");
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.SignInGoogle, data, retryonfail:false);
                var result = apiClient.Invoke();

                res = JsonConvert.DeserializeObject<UserStateResponse>(result);
                if (res.status == ResponseStatuses.Success)
                {
                    Config.Set("signInMethod", "Google");
                    res.userState.saveLocal();
                    Config.Set("LastSubscriptionCheck", "");
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.signInGoogle", ex);
                res.status = ResponseStatuses.Failure;
                res.message = ResponseMessages.Failure;
            }
            return res;
        }

        /// <summary>
        /// Apple sign-in keyed by userIdentifier; it records signInMethod "Apple" on Success. As in
        /// the other social sign-ins, the catch leaves messageId unset.
        /// </summary>
        public static UserStateResponse signInApple(signInAppleData data)
        {
            var res = new UserStateResponse();
            data.anonUserId = Config.Get("anonUserId");
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.SignInApple, data, retryonfail:false);
                var result = apiClient.Invoke();

                res = JsonConvert.DeserializeObject<UserStateResponse>(result);

                if (res.status == ResponseStatuses.Success)
                {
                    Config.Set("signInMethod", "Apple");
                    res.userState.saveLocal();
                    Config.Set("LastSubscriptionCheck", "");
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.signInApple", ex);
                res.status = ResponseStatuses.Failure;
                res.message = ResponseMessages.Failure;
            }
            return res;
        }

        /// <summary>
        /// Signs out on the device only, with no server call. It overwrites the stored user state
        /// with a default-constructed UserStateDTO, then publishes "apps/logout" with no payload.
        /// The save happens first, so the state is already replaced when the event goes out.
        /// </summary>
        public static void signOut()
        {
            try
            {
                var userState = new UserStateDTO();
                userState.saveLocal();
                var chatClient = new ChatClient();
                chatClient.Publish("apps/logout", null);
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.signOut", ex);
            }
        }

        /// <summary>
        /// Asks the server to start a password reset for data.email and returns the server's
        /// BaseResponse as parsed. Unlike sign-up, it attaches no anonUserId or version.
        /// </summary>
        public static BaseResponse forgotPassword(forgotPasswordData data)
        {
            var res = new BaseResponse();
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiGeneral, ApiClient.Endpoint.ForgotPassword, data, retryonfail:false);
                var result = apiClient.Invoke();

                res = JsonConvert.DeserializeObject<BaseResponse>(result);
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.forgotPassword", ex);
                res.status = ResponseStatuses.Failure;
                res.message = ResponseMessages.Failure;
                res.messageId = (int)MessageId.DataServiceError;
            }
            return res;
        }

        /// <summary>
        /// Fire-and-forget. The userid is stamped from the local user state on the calling thread,
        /// then the request runs on Task.Run and the method returns at once. The parsed reply and
        /// any failure status stay inside the task, so callers get no result.
        /// </summary>
        public static void solutionFeedback(solutionFeedbackData data)
        {
            var responsedata = new SolutionResponse();
            var userState = UserStateDTO.getLocal();
            data.userid = userState.userId;
            Task.Run(() =>
            {
                try
                {
                    var apiClient = new ApiClient(ApiClient.Service.ApiGeneral, ApiClient.Endpoint.SolutionFeedback, data, retryonfail:false);
                    var result = apiClient.Invoke();

                    responsedata = JsonConvert.DeserializeObject<SolutionResponse>(result);
                }
                catch (Exception ex)
                {
                    Globals.LogException("ZalleTo.API.solutionFeedback", ex);
                    responsedata.status = ResponseStatuses.Failure;
                }
                return;
            });
        }

        /// <summary>
        /// Request shape for a test solve. Every field is a string, including save and isexample,
        /// so flags travel as text.
        /// </summary>
        public class TestSolveData
        {
            public string userid { get; set; }
            public string subject { get; set; }
            public string topictext { get; set; }
            public string topicid { get; set; }
            public string asciitext { get; set; }
            public string mathml { get; set; }
            public string device { get; set; }
            public string culture { get; set; }
            public string language { get; set; }
            public string save { get; set; }
            public string version { get; set; }
            public string anonuserid { get; set; }
            public string isexample { get; set; }

        }

        /// <summary>
        /// Solve reply: adds the solution id, its HTML, graph input and an error flag to the common
        /// status fields of BaseResponse.
        /// </summary>
        public class SolveResponse : BaseResponse
        {
            public long solutionid { get; set; }
            public string solutionhtml { get; set; }
            public string graphinput { get; set; }
            public bool error { get; set; }
        }

        /// <summary>
        /// Attaches an app subscription to the signed-in account. Unlike the other account calls,
        /// it saves res.userState without checking status. Any exception is replaced by a new
        /// Failure response with DataServiceError.
        /// </summary>
        public static UserStateResponse subscribeApps(SubscribeAppData data)
        {
            var res = new UserStateResponse();
            var userState = UserStateDTO.getLocal();
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.SubscribeApps, data, retryonfail:false);
                var result = apiClient.Invoke();

                res = JsonConvert.DeserializeObject<UserStateResponse>(result);
                res.userState.saveLocal();
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.subscribeApps", ex);
                res = new UserStateResponse()
                {
                    status = ResponseStatuses.Failure,
                    message = ResponseMessages.Failure,
                    messageId = (int)MessageId.DataServiceError
                };
            }
            return res;
        }

        /// <summary>
        /// Subscription for a user without an account. A non-Success reply is returned as-is before
        /// anything is saved, so only a successful reply overwrites the local user state.
        /// </summary>
        public static UserStateResponse subscribeAppsAnonymous(SubscribeAppAnonymousData data)
        {
            var res = new UserStateResponse();
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.SubscribeAppsAnonymous, data, retryonfail:false);
                var result = apiClient.Invoke();

                res = JsonConvert.DeserializeObject<UserStateResponse>(result);
                if (res.status != ResponseStatuses.Success)
                {
                    return res;
                }
                res.userState.saveLocal();
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.subscribeAppsAnonymous", ex);
                res = new UserStateResponse()
                {
                    status = ResponseStatuses.Failure,
                    message = ResponseMessages.Failure,
                    messageId = (int)MessageId.DataServiceError
                };
            }
            return res;
        }

        /// <summary>
        /// Returns the definition text, or an empty string when the call or the parsing throws. An
        /// empty result can therefore come from either case.
        /// </summary>
        public static string getGlossaryDefinition(getGlossaryDefinitionData data)
        {
            string result = "";
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.Solver, ApiClient.Endpoint.GetGlossaryDefinition, data, retryonfail:false);
                var res = apiClient.Invoke();
                var response = JsonConvert.DeserializeObject<GlossaryResponse>(res);
                result = response.definition;
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.getGlossaryDefinition", ex);
            }
            return result;
        }

        /// <summary>
        /// Fire-and-forget upload of the OCR image. The image comes from Globals.GetOCRImage at the
        /// time the task runs, not at call time. The catch covers only scheduling the task, not the
        /// work inside it.
        /// </summary>
        public static void uploadOCRImage(string filename)
        {
            try
            {
                Task.Run(() =>
                {
                    var ms = new MemoryStream(Globals.GetOCRImage());
                    var apiClient = new ApiClient(ApiClient.Service.ApiGeneral, ApiClient.Endpoint.UploadOCRImage, ms, retryonfail:false);
                    var res = apiClient.Invoke();
                    return;
                });
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.uploadOCRImage", ex);
            }
        }

        /// <summary>
        /// Synchronous upload of the same OCR image to the Blob service under a generated name. It
        /// returns StringResponse.value from the reply, or an empty string on any exception.
        /// </summary>
        public static string uploadBlobImage(string filename)
        {
            var response = new StringResponse();
            try
            {
                var bytes = Globals.GetOCRImage();
                var ms = new MemoryStream(bytes);
                // The name is "t", then a 14-digit UTC timestamp from the yyyyMMddhhmmss pattern
                // (one-second resolution), then ".jpg".
                var tmpFilename = "t" + DateTime.UtcNow.ToString("yyyyMMddhhmmss") + ".jpg";

                // This constructor takes the file name and is called without a retryonfail
                // argument, so it gets ApiClient's default for that parameter.
                var apiClient = new ApiClient(ApiClient.Service.Blob, ApiClient.Endpoint.UploadBlobImage, ms, tmpFilename);
                var result = apiClient.Invoke();
                response = JsonConvert.DeserializeObject<StringResponse>(result);
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.uploadOCRImage", ex);
                response.value = "";
            }
            return response.value;
        }

        /// <summary>
        /// Updates email settings and saves the returned user state only on Success. An exception
        /// yields a new Failure response with DataServiceError.
        /// </summary>
        public static UserStateResponse updateEmailSettings(updateEmailSettingsData data)
        {
            var res = new UserStateResponse();
            var userState = UserStateDTO.getLocal();
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.UpdateEmailSettings, data, retryonfail:false);
                var result = apiClient.Invoke();

                res = JsonConvert.DeserializeObject<UserStateResponse>(result);
                if (res.status == ResponseStatuses.Success)
                {
                    res.userState.saveLocal();
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.updateEmailSettings", ex);
                res = new UserStateResponse()
                {
                    status = ResponseStatuses.Failure,
                    message = ResponseMessages.Failure,
                    messageId = (int)MessageId.DataServiceError
                };
            }
            return res;
        }

        /// <summary>
        /// Stamps the app version and the stored anonuserid before sending, and saves the user
        /// state only on Success. On an exception, status, messageId and message are overwritten on
        /// the response already held.
        /// </summary>
        public static UserStateResponse updatePasswordSettings(updatePasswordSettingsData data)
        {
            var res = new UserStateResponse();
            var userState = UserStateDTO.getLocal();
            data.version = Globals.GetVersion();
            data.anonuserid = Config.Get("anonUserId");
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.UpdatePasswordSettings, data, retryonfail:false);
                var result = apiClient.Invoke();

                res = JsonConvert.DeserializeObject<UserStateResponse>(result);
                if (res.status == ResponseStatuses.Success)
                {
                    res.userState.saveLocal();
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.updatePasswordSettings", ex);
                res.status = ResponseStatuses.Failure;
                res.messageId = (int)MessageId.DataServiceError;
                res.message = ResponseMessages.Failure;
            }
            return res;
        }

        /// <summary>
        /// Cancels the current subscription and reports the outcome as an APIResult: Success or
        /// Failure from the reply's status, or Error carrying the exception message. The returned
        /// user state is saved only when it is present and its userId is not DataHelper.Int32Null,
        /// so a reply without a real user cannot replace the local state.
        /// </summary>
        public static APIResult cancelSubscription()
        {
            var userState = UserStateDTO.getLocal();
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.CancelSubscription);
                var result = apiClient.Invoke();

                var ur = JsonConvert.DeserializeObject<UserStateResponse>(result);
                if (ur.status == ResponseStatuses.Success)
                {
                    if (ur.userState != null && ur.userState.userId != DataHelper.Int32Null)
                    {
                        ur.userState.saveLocal();
                    }

                    return new APIResult(APIResultCode.Success);
                }
                else
                {
                    return new APIResult(APIResultCode.Failure);
                }

            }
            catch (Exception ex)
            {
                Globals.LogException("SyvilinMobile.API.cancelSubscription", ex);
                return new APIResult(APIResultCode.Error, ex.Message);
            }
        }

        /// <summary>
        /// Declaring a static constructor, even an empty one, makes the static field initialisers
        /// (including the ZALLETO_HOST lookup) run on first use of API rather than at an earlier
        /// point chosen by the runtime.
        /// </summary>
        static API()
        {
        }

        /// <summary>
        /// Fetches all examples for the subject in Config and the device culture. The reply is
        /// parsed into GetAllExamplesResponse and serialised again, so APIResult.data holds JSON
        /// with only that type's members. A call or parse exception becomes Error with the
        /// exception message.
        /// </summary>
        public static APIResult getAllExamples()
        {
            var res = new APIResult(APIResultCode.Failure);
            var data = new getAllExamplesData() { subject = Config.Get("subject"), culture = Globals.GetCulture() };
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.Solver, ApiClient.Endpoint.GetAllExamples, data, retryonfail:false);
                var result = apiClient.Invoke();

                var response = JsonConvert.DeserializeObject<GetAllExamplesResponse>(result);
                var resultString = JsonConvert.SerializeObject(response);
                res = new APIResult(APIResultCode.Success, "", MessageId.NotSet, resultString);
            }
            catch (Exception ex)
            {
                Globals.LogException("SyvilinAPI.SolverService.SolverService.getAllExamples", ex);
                res = new APIResult(APIResultCode.Error, ex.Message);
            }
            return res;
        }

        /// <summary>
        /// Uses the same parse-and-reserialise pattern as getAllExamples, for a single generated
        /// example.
        /// </summary>
        public static APIResult generateExample(generateExampleRequestData data)
        {
            var res = new APIResult(APIResultCode.Failure);
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.Solver, ApiClient.Endpoint.GenerateExample, data, retryonfail:false);
                var result = apiClient.Invoke();

                var response = JsonConvert.DeserializeObject<GenerateExampleResponse>(result);
                res = new APIResult(APIResultCode.Success, "", MessageId.NotSet, JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.generateExample", ex);
                res = new APIResult(APIResultCode.Error, ex.Message);
            }
            return res;
        }

        /// <summary>
        /// Fire-and-forget; the user state is read and userId stamped inside the task. There is no
        /// try, so a failure stays on the task and never reaches the caller.
        /// </summary>
        public static void ClickMoreSteps(clickMoreStepsData data)
        {
            Task.Run(() =>
            {
                var userState = UserStateDTO.getLocal();
                data.userId = userState.userId.ToString();
                var apiClient = new ApiClient(ApiClient.Service.ApiGeneral, ApiClient.Endpoint.ClickMoreSteps, data, retryonfail:false);
                var result = apiClient.Invoke();
                return;
            });
        }

        /// <summary>
        /// Synchronous and with no try, so exceptions from Invoke reach the caller. It overwrites
        /// userId, subject, culture, device and anonUserId on the passed object before sending.
        /// </summary>
        public static void saveTopicSurvey(topicSurveyData data)
        {
            var userState = UserStateDTO.getLocal();
            data.userId = userState.userId.ToString();
            data.subject = Config.Get("subject");
            data.culture = Globals.GetCulture();
            data.device = Globals.GetDeviceString();
            data.anonUserId = Config.Get("anonUserId");
            var apiClient = new ApiClient(ApiClient.Service.ApiGeneral, ApiClient.Endpoint.TopicSurvey, data, retryonfail:false);
            var result = apiClient.Invoke();
        }

        /// <summary>
        /// anonUserId and subject are stamped on the calling thread, so the values in Config at
        /// call time are sent even if Config changes before the task runs.
        /// </summary>
        public static void addTopicAbandon(topicAbandonRequestData data)
        {
            data.anonUserId = Config.Get("anonUserId");
            data.subject = Config.Get("subject");
            Task.Run(() =>
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiGeneral, ApiClient.Endpoint.AddTopicAbandon, data, retryonfail:false);
                var result = apiClient.Invoke();
                return;
            });
        }

        /// <summary>
        /// Requests a page of topics from the Chat service's ChatBotEditor endpoint. It returns the
        /// page reserialised as PagedTopics JSON in APIResult.data, or Error with the exception
        /// message.
        /// </summary>
        public static APIResult getNextTopics(topicPagedRequestData data)
        {
            var res = new APIResult(APIResultCode.Failure);
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.Chat, ApiClient.Endpoint.ChatBotEditor, data, retryonfail:false);
                var result = apiClient.Invoke();

                var response = JsonConvert.DeserializeObject<PagedTopics>(result);
                res = new APIResult(APIResultCode.Success, "", MessageId.NotSet, JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.getNextTopics", ex);
                res = new APIResult(APIResultCode.Error, ex.Message);
            }
            return res;
        }

        /// <summary>
        /// Deletes the user's message history on the Data service, then publishes "chat/clear"
        /// followed by "ChatLibrary/StateCheck". With no try around Invoke, both events are
        /// published only if the server call returns without throwing.
        /// </summary>
        public static void clearMessageHistory()
        {
            var userState = UserStateDTO.getLocal();
            var req = new ClearHistoryRequest()
            {
                userId = userState.userId.ToString()
            };

            Task.Run(() =>
            {
                var apiClient = new ApiClient(ApiClient.Service.Data, ApiClient.Endpoint.ClearMessageHistory, req, retryonfail:false);
                var result = apiClient.Invoke();
                var chatClient = new ChatClient();
                chatClient.Publish("chat/clear", null);
                chatClient.Publish("ChatLibrary/StateCheck", null);
                return;
            });
        }

        /// <summary>
        /// Records an app invite sent by this user, identified by both userId and the stored
        /// anonUserId; fire-and-forget.
        /// </summary>
        public static void addAppInvite()
        {
            var userState = UserStateDTO.getLocal();
            var req = new AddAppInviteRequest()
            {
                senderId = userState.userId.ToString(),
                senderAnonUserId = Config.Get("anonUserId")
            };

            Task.Run(() =>
            {
                var apiClient = new ApiClient(ApiClient.Service.Data, ApiClient.Endpoint.AddAppInvite, req, retryonfail:false);

                var result = apiClient.Invoke();
                return;
            });
        }

        /// <summary>
        /// Records receipt of an invite. The sender's anonymous id comes from the caller and the
        /// recipient's from this device's Config; fire-and-forget.
        /// </summary>
        public static void addAppInviteReceipt(string _senderAnonUserId)
        {
            var userState = UserStateDTO.getLocal();
            var req = new AddAppInviteReceiptRequest()
            {
                senderAnonuserId = _senderAnonUserId,
                recipientAnonUserId = Config.Get("anonUserId")
            };

            Task.Run(() =>
            {
                var apiClient = new ApiClient(ApiClient.Service.Data, ApiClient.Endpoint.AddAppInviteReceiptRequest, req, retryonfail:false);
                var result = apiClient.Invoke();
                return;
            });
        }

        /// <summary>
        /// Forwards the caller's attribution data unchanged, with no fields stamped;
        /// fire-and-forget.
        /// </summary>
        public static void addiOSAttribution(addiOSAttributionRequest data)
        {
            
            Task.Run(() =>
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.addiOSAttribution, data, retryonfail:false);

                var result = apiClient.Invoke();
                return;
            });
        }

        /// <summary>
        /// Returns the server's credits response. On an exception, the new response gets Failure
        /// status with DataServiceError.
        /// </summary>
        public static getCreditsForUserResponse GetCreditsForUser(getCreditsForUserRequest data)
        {
            var res = new getCreditsForUserResponse();
            var userState = UserStateDTO.getLocal();
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.GetCreditsForUser, data, retryonfail:false);
                var result = apiClient.Invoke();

                res = JsonConvert.DeserializeObject<getCreditsForUserResponse>(result);
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.updatePasswordSettings", ex);
                res.status = ResponseStatuses.Failure;
                res.messageId = (int)MessageId.DataServiceError;
                res.message = ResponseMessages.Failure;
            }
            return res;
        }


        /// <summary>
        /// Stamps the app version, sends the anonymous subscriber update and saves the returned
        /// user state only on Success.
        /// </summary>
        public static UserStateResponse updateAnonymousSubscriber(UpdateAnonymousSubscriberRequest request)
        {
            var res = new UserStateResponse();
            var userState = UserStateDTO.getLocal();
            request.version = Globals.GetVersion();
            try
            {
                var apiClient = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.UpdateAnonymousSubscriber, request, retryonfail:false);
                var result = apiClient.Invoke();

                res = JsonConvert.DeserializeObject<UserStateResponse>(result);
                if (res.status == ResponseStatuses.Success)
                {
                    res.userState.saveLocal();
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.UpdateAnonymousSubscriber", ex);
                res.status = ResponseStatuses.Failure;
                res.messageId = (int)MessageId.DataServiceError;
                res.message = ResponseMessages.Failure;
            }
            return res;
        }
        /// <summary>
        /// Sends a tagged message together with the current userId and anonUserId to the Web Log
        /// endpoint, synchronously. A failure is logged locally and not rethrown.
        /// </summary>
        public static void Log(string tag, string message)
        {
            try
            {
                var userState = UserStateDTO.getLocal();
                Log data = new Log()
                {
                    anonUserId = Config.Get("anonUserId"),
                    userId = userState.userId.ToString(),
                    tag = tag,
                    message = message
                };
          
                var apiClient = new ApiClient(ApiClient.Service.Web, ApiClient.Endpoint.Log, data, retryonfail:false);
                apiClient.Invoke();
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.Log", ex);
            }
        }

        /// <summary>
        /// Validates an iOS receipt with the server, always as an iTunes subscription. updateUser
        /// has two roles: it is sent as createUser, and it decides whether a successful reply's
        /// user state is saved locally. The result is true only for a Success reply; a non-Success
        /// reply or any exception gives false.
        /// </summary>
        public static bool validateiOSReceipt(string encodedReceipt, string subId, SubscriptionTypes subType, bool updateUser)
        {
            var userState = UserStateDTO.getLocal();
            try
            {
                var request = new
                {
                    receipt = encodedReceipt,
                    MWSubscriptionSource = SubscriptionSources.iTunes,
                    MWSubscriptionId = subId,
                    MWSubscriptionType = subType,
                    anonuserid = Config.Get("anonUserId"),
                    userId = userState.userId,
                    createUser = updateUser
                };
                var apiClient = new ApiClient(ApiClient.Service.ApiGeneral, ApiClient.Endpoint.ValidateIosReceipt, request, retryonfail:false);
                var result = apiClient.Invoke();

                var response = JsonConvert.DeserializeObject<UserStateResponse>(result);

                if (response.status == ResponseStatuses.Success)
                {
                    if (updateUser)
                    {
                        response.userState.saveLocal();
                    }
                    return true;
                }

            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.API.UpdateAnonymousSubscriber", ex);
            }

            return false;
        }
    }

}
