// Stand-in of the product's backend (token, api, apiuser, solver, topics, data and log services)
// and of the web pages the app posts to (chat, graph subject, steps, graph, definition), on the
// loopback ports that ApiClient's HostLocal names. It also stands in for the Facebook Graph profile
// call, for MathPix's v3/latex (the picture read with Ocr) and for Firebase Dynamic Links' shortLinks. Storage: Store.cs (SQLite); content: data/content.json (examples, topics), data/glossary.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Ocr;
using Ocr.Parser;
using SkiaSharp;
using ZalleTo;

namespace Backend
{
    public static class Server
    {
        public static readonly string[] Urls = { "http://localhost:50759", "http://localhost:50990" };
        static readonly JsonSerializerOptions Exact = new JsonSerializerOptions { PropertyNamingPolicy = null, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly Random Rnd = new Random();
        static WebApplication started;

        public static Store Store { get; private set; }

        public static void Main(string[] args)
        {
            Build(args, null).Run();
        }

        /// <summary>Starts the backend once in this process (tests); later calls return the running one.</summary>
        public static WebApplication Start(string dbPath)
        {
            lock (Urls)
            {
                if (started == null)
                {
                    var app = Build(new string[0], dbPath);
                    app.StartAsync().Wait();
                    started = app;
                }
                return started;
            }
        }

        public static WebApplication Build(string[] args, string dbPath)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            foreach (var url in Urls) app.Urls.Add(url);
            Store = new Store(dbPath ?? Environment.GetEnvironmentVariable("ZALLETO_BACKEND_DB") ?? Path.Combine(AppContext.BaseDirectory, "backend.db"));
            var dataDir = Path.Combine(AppContext.BaseDirectory, "data");
            var content = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "content.json"))).AsObject();
            var glossary = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "glossary.json"))).AsObject();

            // Every service call carries the bearer token from GetOAuthToken; the token call, the
            // pages and the Facebook stand-in do not.
            app.Use(async (ctx, next) =>
            {
                var path = ctx.Request.Path.Value ?? "";
                // The Facebook test-user call is open here; Graph's own test-user creation
                // requires the app's access token.
                var open = path == "/GetOAuthToken" || path.StartsWith("/Apps") && path != "/AppsLog" || path.StartsWith("/facebook/") || path.StartsWith("/RequestFbProfile") || path == "/v3/latex" || path == "/v1/shortLinks";
                var auth = ctx.Request.Headers.Authorization.ToString();
                if (!open && !(auth.StartsWith("Bearer ") && Store.AppTokenValid(auth.Substring(7))))
                {
                    ctx.Response.StatusCode = 401;
                    return;
                }
                await next();
            });

            app.MapPost("/GetOAuthToken", async (HttpRequest r) =>
            {
                var b = await Body(r);
                if (string.IsNullOrEmpty(S(b, "clientID")) || string.IsNullOrEmpty(S(b, "secret"))) return Results.StatusCode(401);
                return Results.Text(Store.NewAppToken(S(b, "clientID")));
            });
            app.MapGet("/localapi/alive/", () => Results.Text(JsonSerializer.Serialize(DateTime.UtcNow)));
            app.MapPost("/logError/", async (HttpRequest r) => Keep("logError", await Body(r)));
            app.MapPost("/AppsLog", async (HttpRequest r) => Keep("AppsLog", await Body(r)));

            app.MapPost("/localapi/anonymousUser/", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var id = Store.NewAnonUser(I(b, "userId"), S(b, "culture"), S(b, "device"), S(b, "sourcePath"));
                return Reply(ResponseStatuses.Success, MessageId.NotSet, new { AnonUserId = id });
            });

            app.MapPost("/localapiuser/refreshUserStateAuth/", async (HttpRequest r) =>
            {
                var u = Session(r, I(await Body(r), "userId"));
                return u == null ? Expired() : UserReply(u);
            });

            app.MapPost("/localapiuser/signUp/", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var email = (S(b, "email") ?? "").Trim();
                // Each screen reads its own codes: these are the sign-up screen's.
                var err = EmailError(email, MessageId.InvalidEmail, MessageId.InvalidEmail)
                    ?? PasswordError(S(b, "password"), email, MessageId.InvalidPassN, MessageId.InvalidPassN, MessageId.InvalidPassLU, MessageId.TooSimplePassword);
                if (err != null) return Fail(err.Value);
                if (Store.UserByEmail(email) != null) return Fail(MessageId.EmailAlreadyExists);
                var u = Store.NewUser(email, S(b, "password"), S(b, "anonUserId"));
                Store.NewSession(u);
                return UserReply(u);
            });

            app.MapPost("/localapiuser/signIn/", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var email = (S(b, "email") ?? "").Trim();
                var err = EmailError(email, MessageId.InvalidEmail, MessageId.InvalidEmail);
                if (err != null) return Fail(err.Value);
                var u = Store.UserByEmail(email);
                if (u == null) return Fail(MessageId.userNotFound);
                // An account made through Facebook or Google has no password yet: the app sends
                // the user on to forgot password to set one.
                if (string.IsNullOrEmpty(u.PasswordHash)) return Reply(ResponseStatuses.Success, MessageId.ForgotPasswordAlreadyAuthenticated);
                // The sign-in screen has one password label, shown for its password codes.
                if (!Store.Verify(S(b, "password"), u.PasswordHash)) return Fail(MessageId.InvalidPassN);
                Store.NewSession(u);
                return UserReply(u);
            });

            app.MapPost("/localapi/forgotPassword/", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var email = (S(b, "email") ?? "").Trim();
                var err = EmailError(email, MessageId.InvalidEmail, MessageId.InvalidEmail);
                if (err != null) return Fail(err.Value);
                var u = Store.UserByEmail(email);
                if (u == null) return Fail(MessageId.EmailNotFound);
                if (u.FbId != 0 && string.IsNullOrEmpty(u.PasswordHash)) return Fail(MessageId.forgotPasswordSignInUsingFB);
                // The reset mail is not sent from here: the request is kept as the mail to send.
                Store.Add("forgotPassword", u.UserId.ToString(), u.AnonUserId, b.ToJsonString());
                return Reply(ResponseStatuses.Success, MessageId.NotSet);
            });

            // Facebook Graph stand-in: a test user is made with its access token (as Graph's test
            // users are), and the profile call answers for that token.
            app.MapPost("/facebook/test-users", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var f = Store.NewFbUser(S(b, "email"), S(b, "first_name"), S(b, "last_name"));
                // Only id, access_token and email are returned; Graph's test-user creation also
                // returns a login_url and a password.
                return Results.Json(new { id = f.Id.ToString(), access_token = f.AccessToken, email = f.Email }, Exact);
            });
            app.MapMethods("/RequestFbProfileSimple", new[] { "GET", "POST" }, (HttpRequest r) =>
            {
                var f = Store.FbUserByToken(r.Query["accesstoken"].ToString());
                // An unknown token gets Graph's error shape, an OAuthException with code 190 and
                // status 400.
                if (f == null) return Results.Json(new { error = new { message = "Invalid OAuth access token.", type = "OAuthException", code = 190 } }, Exact, null, 400);
                return Results.Json(new { access_token = f.AccessToken, id = f.Id.ToString(), email = f.Email, first_name = f.FirstName, last_name = f.LastName }, Exact);
            });

            app.MapPost("/localapiuser/signInFacebook/", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var f = Store.FbUserByToken(S(b, "userToken") ?? "");
                if (f == null) return Fail(MessageId.ErrorCredentialsInvalid);
                if (string.IsNullOrEmpty(f.Email)) return Fail(MessageId.ErrorFacebookEmailNotProvided);
                var u = Store.UserByFb(f.Id) ?? Store.UserByEmail(f.Email) ?? Store.NewUser(f.Email, null, S(b, "anonUserId"));
                u.FbId = f.Id;
                Store.NewSession(u);
                return UserReply(u);
            });

            app.MapPost("/localapiuser/signInGoogle/", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var claims = GoogleClaims(S(b, "idToken"));
                var googleId = S(b, "googleId");
                var email = claims == null ? null : S(claims, "email");
                if (claims == null || string.IsNullOrEmpty(googleId) || S(claims, "sub") != googleId || string.IsNullOrEmpty(email)) return Fail(MessageId.authRequired);
                var u = Store.UserByGoogle(googleId) ?? Store.UserByEmail(email) ?? Store.NewUser(email, null, S(b, "anonUserId"));
                u.GoogleId = googleId;
                Store.NewSession(u);
                return UserReply(u);
            });

            app.MapPost("/localapiuser/updateAnonymousSubscriberRevisedRequest", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var u = Session(r, I(b, "userId"));
                if (u == null) return Expired();
                var email = (S(b, "email") ?? "").Trim();
                if (!string.IsNullOrEmpty(S(b, "googleId")))
                {
                    var claims = GoogleClaims(S(b, "googleIdToken"));
                    if (claims == null || S(claims, "sub") != S(b, "googleId")) return Fail(MessageId.AccountInfoInvalid);
                    email = S(claims, "email") ?? "";
                    u.GoogleId = S(b, "googleId");
                }
                else if (!string.IsNullOrEmpty(S(b, "fbId")))
                {
                    // fbId is the id of the Facebook profile the app read with its sign-in token.
                    long.TryParse(S(b, "fbId"), out var fbId);
                    var f = Store.FbUserById(fbId);
                    if (f == null) return Fail(MessageId.AccountInfoInvalid);
                    email = f.Email ?? "";
                    u.FbId = f.Id;
                }
                else
                {
                    var perr = PasswordError(S(b, "password"), email, MessageId.PasswordEmpty, MessageId.PasswordNewInvalid, MessageId.PasswordNewInvalid, MessageId.PasswordSimple);
                    if (perr != null) return Fail(perr.Value);
                    u.PasswordHash = Store.Hash(S(b, "password"));
                }
                var err = EmailError(email, MessageId.EmailInvalid, MessageId.EmailInvalidSimple);
                if (err != null) return Fail(err.Value);
                var other = Store.UserByEmail(email);
                if (other != null && other.UserId != u.UserId) return Fail(MessageId.EmailTaken);
                u.Email = email.ToLowerInvariant();
                Store.NewSession(u);
                return UserReply(u);
            });

            app.MapPost("/localapiuser/updateEmailSettings/", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var u = Session(r, I(b, "userid"));
                if (u == null) return Expired();
                var email = (S(b, "email") ?? "").Trim();
                var err = EmailError(email, MessageId.E011_108, MessageId.E011_108);
                if (err != null) return Fail(err.Value);
                if (!Store.Verify(S(b, "password"), u.PasswordHash)) return Fail(MessageId.E021_105);
                if (string.Equals(email, u.Email, StringComparison.OrdinalIgnoreCase)) return Fail(MessageId.E012_110);
                if (Store.UserByEmail(email) != null) return Fail(MessageId.E011_107);
                u.Email = email.ToLowerInvariant();
                Store.Save(u);
                return UserReply(u);
            });

            app.MapPost("/localapiuser/updatePasswordSettings/", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var u = Session(r, I(b, "userid"));
                if (u == null) return Expired();
                if (!Store.Verify(S(b, "password"), u.PasswordHash)) return Fail(MessageId.PasswordIncorrect);
                var err = PasswordError(S(b, "newpassword"), u.Email, MessageId.PasswordInvalidNew, MessageId.PasswordInvalidNew, MessageId.PasswordInvalidNew, MessageId.PasswordInvalidSimple);
                if (err != null) return Fail(err.Value);
                if (S(b, "newpassword") != S(b, "newpasswordcheck")) return Fail(MessageId.PasswordCheckMismatch);
                u.PasswordHash = Store.Hash(S(b, "newpassword"));
                Store.Save(u);
                return UserReply(u);
            });

            app.MapPost("/localapiuser/getCreditInfoForUser/", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var id = I(b, "UserID");
                if (id != 0 && Session(r, id) == null) return Expired();
                return Reply(ResponseStatuses.Success, MessageId.NotSet, new { Credits = id == 0 ? 0 : Store.Credits(id, I(b, "Type")) });
            });

            // A purchase counts only once the store confirms it; the store here is the billing
            // stand-in, which confirms none, so the request is kept and the user stays unpaid.
            app.MapPost("/localapiuser/subscribeApps/", async (HttpRequest r) => Subscribe(r, await Body(r), "subscribeApps"));
            app.MapPost("/localapiuser/subscribeAppsAnonymous/", async (HttpRequest r) => Subscribe(r, await Body(r), "subscribeAppsAnonymous"));

            // 004's own calls (ApiClient.Service subscriptions, Api and Syvilin are ApiUser).
            app.MapPost("/localapiuser/getAppReviewClick/", async (HttpRequest r) =>
            {
                var u = Session(r, I(await Body(r), "userId"));
                return u == null ? Expired() : Reply(ResponseStatuses.Success, MessageId.NotSet, new { Clicked = u.AppReviewClicked });
            });
            app.MapPost("/localapiuser/clickAppReview/", async (HttpRequest r) =>
            {
                var u = Session(r, I(await Body(r), "userId"));
                if (u == null) return Expired();
                u.AppReviewClicked = true;
                Store.Save(u);
                return Reply(ResponseStatuses.Success, MessageId.NotSet, new { Clicked = true });
            });
            app.MapPost("/localapiuser/cancelGoogleSubscriptionFromAppAuth", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var u = Session(r, b.ContainsKey("subscriberId") ? I(b, "subscriberId") : I(b, "userId"));
                if (u == null) return Expired();
                Store.Add("cancelGoogleSubscription", u.UserId.ToString(), u.AnonUserId, b.ToJsonString());
                if ((SubscriptionSources)u.SubSource == SubscriptionSources.GooglePlay && u.SubStatus == (int)SubscriptionStatus.Active) u.SubStatus = (int)SubscriptionStatus.Cancelled;
                Store.Save(u);
                return Reply(ResponseStatuses.Success, MessageId.NotSet);
            });

            app.MapPost("/localdata/clearMessageHistory/", async (HttpRequest r) =>
            {
                var b = await Body(r);
                return Session(r, I(b, "userId")) == null ? Expired() : Keep("clearMessageHistory", b);
            });
            app.MapPost("/localdata/addAppInvite/", async (HttpRequest r) => Keep("addAppInvite", await Body(r)));
            app.MapPost("/localdata/addAppInviteReceipt", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var sender = S(b, "senderAnonuserId");
                if (Store.Records("addAppInvite").All(x => x.AnonUserId != sender)) return Fail(MessageId.ErrorInvalidUser);
                return Keep("addAppInviteReceipt", b);
            });
            foreach (var kind in new[] { "saveTopicSurvey/", "addTopicAbandon/", "solutionFeedback/", "clickMoreSteps/" })
            {
                app.MapPost("/localapi/" + kind, async (HttpRequest r) => Keep(kind.TrimEnd('/'), await Body(r)));
            }

            // Solver: examples and glossary from the data files.
            app.MapPost("/localsolver/getAllExamples", async (HttpRequest r) =>
            {
                var subject = S(await Body(r), "subject") ?? "Algebra";
                var chapters = Chapters(content, subject).Select(ch => new
                {
                    value = S(ch, "chapter"), text = S(ch, "chapter"), translated = S(ch, "chapter"), english = S(ch, "chapter"), category = S(ch, "chapter"),
                    children = ch["topics"].AsArray().Select(t => new { value = S(t, "id"), text = S(t, "text"), translated = S(t, "text"), english = S(t, "text"), category = S(ch, "chapter"), children = new object[0] }).ToArray()
                }).ToArray();
                var nodes = chapters.Length == 0 ? new object[0] : new object[] { new { value = subject, text = subject, translated = subject, english = subject, category = "", children = chapters } };
                return Reply(ResponseStatuses.Success, MessageId.NotSet, new { nodes });
            });

            app.MapPost("/localsolver/generateExample", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var found = Chapters(content, S(b, "subject")).SelectMany(ch => ch["topics"].AsArray().Select(t => (ch, t))).FirstOrDefault(x => S(x.t, "id") == S(b, "topicid"));
                if (found.t == null) return Fail(MessageId.ErrorGeneric);
                var examples = found.t["examples"].AsArray();
                var ex = examples[Rnd.Next(examples.Count)];
                var values = "abcd".ToDictionary(ch => "{" + ch + "}", ch => Rnd.Next(2, 10).ToString());
                Func<string, string> fill = s => values.Aggregate(s, (acc, kv) => acc.Replace(kv.Key, kv.Value));
                return Reply(ResponseStatuses.Success, MessageId.NotSet, new { inputtext = fill(S(ex, "ascii")), mathml = fill(S(ex, "mathml")), topicid = S(found.t, "id"), topictext = S(found.t, "text"), category = S(found.ch, "chapter") });
            });

            app.MapPost("/localsolver/getGlossaryDefinition/", async (HttpRequest r) =>
            {
                var id = S(await Body(r), "id") ?? "";
                return glossary.ContainsKey(id) ? Reply(ResponseStatuses.Success, MessageId.NotSet, new { definition = S(glossary[id], "definition") }) : Fail(MessageId.ErrorGeneric);
            });

            // Topics: those whose rule matches the problem come first (tier 1), the subject's others after.
            app.MapPost("/solver/getTopicsTiered", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var (tier1, tier2) = Tiers(content, S(b, "subject"), S(b, "asciitext") ?? S(b, "inputtext"));
                Func<List<JsonNode>, string[]> flat = l => l.SelectMany(t => new[] { S(t, "text"), S(t, "id") }).ToArray();
                return Reply(ResponseStatuses.Success, MessageId.NotSet, new { topics = new[] { flat(tier1), flat(tier2) } });
            });
            app.MapPost("/editor/", async (HttpRequest r) =>
            {
                var b = await Body(r);
                var (tier1, tier2) = Tiers(content, S(b, "subject"), S(b, "asciiMath"));
                var all = S(b, "allTopics") == "true" ? tier1.Concat(tier2).ToList() : tier1;
                int start = I(b, "topicStartIndex"), count = I(b, "topicCount") > 0 ? I(b, "topicCount") : all.Count;
                var page = all.Skip(start).Take(count).Select(t => new { id = S(t, "id"), text = S(t, "text"), customData = new Dictionary<string, string>(), searchText = S(t, "text") }).ToArray();
                return Results.Json(new { topics = page, nextIndex = start + page.Length, moreTopics = start + page.Length < all.Count }, Exact);
            });

            // Pages: each shows what the app posted.
            app.MapPost("/AppsChat", async (HttpRequest r) => Page("Chat", await Raw(r)));
            app.MapPost("/AppsGraphSubject", async (HttpRequest r) => Page("Graph", await Raw(r)));
            app.MapPost("/AppsGraph", async (HttpRequest r) =>
            {
                var raw = await Raw(r);
                return Page("Graph", raw, "<p id=\"graphinput\">" + WebUtility.HtmlEncode(S(Parse(raw), "graphinput")) + "</p>");
            });
            app.MapPost("/AppsSteps", async (HttpRequest r) =>
            {
                var raw = await Raw(r);
                var d = Parse(raw);
                string mathml;
                try { mathml = Encoding.UTF8.GetString(Convert.FromBase64String(S(d, "mathml") ?? "")); } catch (FormatException) { mathml = ""; }
                return Page("Steps", raw, "<p id=\"topic\">" + WebUtility.HtmlEncode(S(d, "topictext")) + "</p><div id=\"problem\">" + mathml + "</div>");
            });
            app.MapPost("/AppsDefinition", async (HttpRequest r) =>
            {
                var raw = await Raw(r);
                var id = S(Parse(raw), "definitionId") ?? "";
                var term = glossary.ContainsKey(id) ? glossary[id] : null;
                return Page("Definition", raw, term == null ? "<p id=\"definition\">No definition found.</p>"
                    : "<h2 id=\"term\">" + WebUtility.HtmlEncode(S(term, "term")) + "</h2><p id=\"definition\">" + WebUtility.HtmlEncode(S(term, "definition")) + "</p>");
            });

            // MathPix: the picture comes as a data URL with the app's app_id and app_key headers. A
            // picture that reads as nothing answers without asciimath, which the app takes as not read.
            app.MapPost("/v3/latex", async (HttpRequest r) =>
            {
                // Any non-empty app_id and app_key are accepted here; MathPix checks them against
                // an account.
                if (string.IsNullOrEmpty(r.Headers["app_id"]) || string.IsNullOrEmpty(r.Headers["app_key"])) return Results.StatusCode(401);
                var (asciimath, confidence) = ReadMath(S(await Body(r), "src") ?? "");
                if (asciimath == "") return Results.Json(new { error = "No math found in the image", asciimath, latex_confidence = 0m }, Exact);
                return Results.Json(new { asciimath, latex_confidence = confidence }, Exact);
            });

            // Firebase Dynamic Links' shortLinks: the long link (the domain prefix, then ?link=<deep link>&...)
            // is kept and answered with a short link under the same prefix.
            app.MapPost("/v1/shortLinks", async (HttpRequest r) =>
            {
                // The API key that the Dynamic Links REST call carries as its key query parameter
                // is not checked here.
                var longLink = S(await Body(r), "longDynamicLink") ?? "";
                var q = longLink.IndexOf('?');
                var deep = q < 0 ? null : System.Web.HttpUtility.ParseQueryString(longLink.Substring(q))["link"];
                if (!Uri.IsWellFormedUriString(deep, UriKind.Absolute))
                    return Results.Json(new { error = new { code = 400, message = "Bad Request: no valid link in the long dynamic link", status = "INVALID_ARGUMENT" } }, Exact, null, 400);
                var shortLink = longLink.Substring(0, q).TrimEnd('/') + "/" + Guid.NewGuid().ToString("N").Substring(0, 17);
                Store.Add("shortLink", null, null, new JsonObject { ["shortLink"] = shortLink, ["longDynamicLink"] = longLink }.ToJsonString());
                return Results.Json(new { shortLink, previewLink = shortLink + "?d=1" }, Exact);
            });
            return app;
        }

        /// <summary>
        /// Reads the picture of a data URL as 004's OcrHelper does: 8-bit grey, rotation 0, FindMath
        /// with a 10 s limit, any failure (a picture that does not decode included) reading as nothing.
        /// The confidence is the least probability of a read symbol.
        /// </summary>
        static (string, decimal) ReadMath(string src)
        {
            try
            {
                var image = Convert.FromBase64String(src.Substring(src.IndexOf(',') + 1));
                int width, height;
                byte[] gray;
                using (var decoded = SKBitmap.Decode(image))
                {
                    width = decoded.Width;
                    height = decoded.Height;
                    using (var grey = new SKBitmap(new SKImageInfo(width, height, SKColorType.Gray8, SKAlphaType.Opaque)))
                    using (var canvas = new SKCanvas(grey))
                    {
                        canvas.Clear(SKColors.White);
                        canvas.DrawBitmap(decoded, 0, 0);
                        gray = grey.Bytes;
                    }
                }
                var page = new PageImage(gray, width, height, new RecognitionEngine(), 0, false);
                var items = page.FindMath(new CancellationTokenSource(10000).Token);
                var asciimath = NeighborFormatParser.AsciiMath(string.Join(" ", items.Select(x => x.GetLabel()))) ?? "";
                if (asciimath == "") return ("", 0);
                // Markers (start, end) carry no probabilities of their own.
                return (asciimath, (decimal)items.Min(x => x.GetProbabilityDictionary() != null && x.GetProbabilityDictionary().TryGetValue(x.GetLabel(), out var p) ? p : 1.0));
            }
            catch (Exception)
            {
                return ("", 0);
            }
        }

        static IResult Subscribe(HttpRequest r, JsonObject b, string kind)
        {
            var u = Session(r, I(b, "userId"));
            Store.Add(kind, S(b, "userId"), S(b, "anonUserId"), b.ToJsonString());
            if (u == null) return Reply(ResponseStatuses.Failure, MessageId.ErrorInvalidUser, new { userState = UserState(new User { Email = "" }) });
            return Reply(ResponseStatuses.Failure, MessageId.ErrorGeneric, new { userState = UserState(u) });
        }

        /// <summary>The signed-in user of the request: its "tok" header must be that user's live session.</summary>
        static User Session(HttpRequest r, int userId)
        {
            var u = Store.UserById(userId);
            var tok = r.Headers["tok"].ToString();
            if (u == null || string.IsNullOrEmpty(tok) || u.Token != tok || u.TokenExpires < DateTime.UtcNow) return null;
            return u;
        }

        static MessageId? EmailError(string email, MessageId empty, MessageId invalid)
        {
            if (string.IsNullOrEmpty(email)) return empty;
            if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) return invalid;
            return null;
        }

        /// <summary>A password needs six characters with a digit and a letter, and must not hold the email's name.</summary>
        static MessageId? PasswordError(string password, string email, MessageId empty, MessageId number, MessageId letter, MessageId simple)
        {
            if (string.IsNullOrEmpty(password)) return empty;
            if (password.Length < 6 || !password.Any(char.IsDigit)) return number;
            if (!password.Any(char.IsLetter)) return letter;
            var name = (email ?? "").Split('@')[0];
            if (name.Length >= 3 && password.Contains(name, StringComparison.OrdinalIgnoreCase)) return simple;
            return null;
        }

        /// <summary>The claims of a Google ID token (a JWT): its middle part, base64url JSON.</summary>
        static JsonObject GoogleClaims(string idToken)
        {
            var parts = (idToken ?? "").Split('.');
            if (parts.Length != 3) return null;
            try
            {
                var p = parts[1].Replace('-', '+').Replace('_', '/');
                var claims = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(p.PadRight(p.Length + (4 - p.Length % 4) % 4, '=')))).AsObject();
                long.TryParse(S(claims, "exp"), out var exp);
                // Only the payload is decoded, and only its expiry is checked, so a token without
                // exp passes. Google's own ID-token verification also checks the signature,
                // audience and issuer, which this stub does not look at.
                return exp != 0 && DateTimeOffset.FromUnixTimeSeconds(exp) < DateTimeOffset.UtcNow ? null : claims;
            }
            catch (Exception) { return null; }
        }

        static IEnumerable<JsonNode> Chapters(JsonObject content, string subject)
        {
            return content.ContainsKey(subject ?? "") ? content[subject].AsArray() : Enumerable.Empty<JsonNode>();
        }

        static (List<JsonNode>, List<JsonNode>) Tiers(JsonObject content, string subject, string problem)
        {
            var topics = Chapters(content, subject).SelectMany(ch => ch["topics"].AsArray()).ToList();
            var tier1 = topics.Where(t => Regex.IsMatch(problem ?? "", S(t, "match"))).ToList();
            return (tier1, topics.Except(tier1).ToList());
        }

        static object UserState(User u)
        {
            return new
            {
                userId = u.UserId, email = u.Email, mwadminId = 0, fbid = u.FbId, GoogleId = u.GoogleId, mwAnonUserId = u.AnonUserId, MWaffiliateCode = "",
                token = u.Token, subEndDate = u.SubEndDate, nextBillingDate = DateTime.MinValue, isSubscribed = (u.Roles & (int)UserRoles.StepByStep) != 0,
                subscriptionId = 0, MWSubscriptionSource = u.SubSource, MWSubscriptionType = u.SubType, SubscriptionStatus = u.SubStatus, UserRoles = u.Roles
            };
        }

        static IResult UserReply(User u) => Reply(ResponseStatuses.Success, MessageId.NotSet, new { userState = UserState(u) });
        static IResult Fail(MessageId id) => Reply(ResponseStatuses.Failure, id);
        // What the app reads as an ended session: Unauthorized with message 110.
        static IResult Expired() => Reply(ResponseStatuses.Unauthorized, MessageId.ErrorUserSessionExpired);

        static IResult Keep(string kind, JsonObject b)
        {
            Store.Add(kind, S(b, "userId") ?? S(b, "userid") ?? S(b, "senderId"), S(b, "anonUserId") ?? S(b, "senderAnonUserId") ?? S(b, "recipientAnonUserId"), b.ToJsonString());
            return Reply(ResponseStatuses.Success, MessageId.NotSet);
        }

        static IResult Reply(ResponseStatuses status, MessageId id, object fields = null)
        {
            var o = new JsonObject { ["status"] = (int)status, ["message"] = status == ResponseStatuses.Success ? "Success" : "Failure", ["messageId"] = (int)id, ["exception"] = null };
            if (fields != null)
                foreach (var kv in JsonSerializer.SerializeToNode(fields, Exact).AsObject().ToList()) o[kv.Key] = kv.Value?.DeepClone();
            return Results.Text(o.ToJsonString(Exact), "application/json");
        }

        static IResult Page(string title, string raw, string html = "")
        {
            string shown;
            try { shown = JsonNode.Parse(raw).ToJsonString(new JsonSerializerOptions { WriteIndented = true }); } catch (JsonException) { shown = raw; }
            return Results.Content("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body><h1>" + title + "</h1>" + html
                + "<pre id=\"data\">" + WebUtility.HtmlEncode(shown) + "</pre></body></html>", "text/html; charset=utf-8");
        }

        static async Task<string> Raw(HttpRequest r)
        {
            using var reader = new StreamReader(r.Body, Encoding.UTF8);
            return await reader.ReadToEndAsync();
        }

        static JsonObject Parse(string raw)
        {
            try { return JsonNode.Parse(raw) as JsonObject ?? new JsonObject(); } catch (JsonException) { return new JsonObject(); }
        }

        static async Task<JsonObject> Body(HttpRequest r) => Parse(await Raw(r));

        /// <summary>A field as text, whatever its JSON type; keys are matched ignoring case.</summary>
        static string S(JsonNode o, string key)
        {
            var kv = o.AsObject().FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase));
            if (kv.Value == null) return null;
            return kv.Value.GetValueKind() == JsonValueKind.String ? kv.Value.GetValue<string>() : kv.Value.ToJsonString();
        }

        static int I(JsonNode o, string key)
        {
            long.TryParse(S(o, key), out var v);
            return (int)v;
        }
    }
}
