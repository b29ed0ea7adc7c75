// Stand-in for Google Sign-In of Google Play services (namespaces Android.Gms.Auth.Api, Android.Gms.Auth.Api.SignIn,
// Android.Gms.Common, Android.Gms.Common.Apis). GetSignInIntent names the outside sign-in activity; the app starts it for
// a result, and the account is the one that the host's `result CODE K=V ...` command delivers: the returned Intent's
// extras "id" and "idToken" (both needed for a success).
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Support.V4.App;

namespace Android.Gms.Common
{
    /// <summary>
    /// Empty in this stub, unlike the library's ConnectionResult, which carries an error code and a
    /// resolution. None is ever made here.
    /// </summary>
    public class ConnectionResult
    {
    }
}

namespace Android.Gms.Common.Apis
{
    public sealed class Api
    {
        internal Api()
        {
        }

        public interface IApiOptionsHasOptions
        {
        }
    }

    public abstract class GoogleApiClient
    {
        public interface IOnConnectionFailedListener
        {
            void OnConnectionFailed(ConnectionResult result);
        }

        internal abstract GoogleSignInOptions SignInOptions { get; }

        public sealed class Builder
        {
            GoogleSignInOptions signInOptions;

            public Builder(Context context)
            {
            }

            /// <summary>
            /// Connecting needs nothing here, so no connection failure reaches the listener.
            /// </summary>
            public Builder EnableAutoManage(FragmentActivity fragmentActivity, IOnConnectionFailedListener unresolvedConnectionFailedListener)
            {
                return this;
            }

            public Builder AddApi(Api api, Api.IApiOptionsHasOptions options)
            {
                if (api == Android.Gms.Auth.Api.Auth.GOOGLE_SIGN_IN_API)
                    signInOptions = options as GoogleSignInOptions;
                return this;
            }

            public GoogleApiClient Build()
            {
                return new Client(signInOptions);
            }
        }

        sealed class Client : GoogleApiClient
        {
            readonly GoogleSignInOptions signInOptions;

            public Client(GoogleSignInOptions signInOptions)
            {
                this.signInOptions = signInOptions;
            }

            internal override GoogleSignInOptions SignInOptions => signInOptions;
        }
    }
}

namespace Android.Gms.Auth.Api
{
    public sealed class Auth
    {
        public static Common.Apis.Api GOOGLE_SIGN_IN_API { get; } = new Common.Apis.Api();

        public static IGoogleSignInApi GoogleSignInApi { get; } = new GoogleSignInApiImplementation();
    }
}

namespace Android.Gms.Auth.Api.SignIn
{
    public class GoogleSignInOptions : Common.Apis.Api.IApiOptionsHasOptions
    {
        internal string ServerClientId;
        internal bool RequestEmail;

        public static GoogleSignInOptions DefaultSignIn { get; } = new GoogleSignInOptions();

        public sealed class Builder
        {
            readonly GoogleSignInOptions options;

            public Builder(GoogleSignInOptions googleSignInOptions)
            {
                options = new GoogleSignInOptions
                {
                    ServerClientId = googleSignInOptions.ServerClientId,
                    RequestEmail = googleSignInOptions.RequestEmail
                };
            }

            public Builder RequestIdToken(string serverClientId)
            {
                options.ServerClientId = serverClientId;
                return this;
            }

            public Builder RequestEmail()
            {
                options.RequestEmail = true;
                return this;
            }

            public GoogleSignInOptions Build()
            {
                return options;
            }
        }
    }

    public class GoogleSignInAccount
    {
        internal GoogleSignInAccount(string id, string idToken)
        {
            Id = id;
            IdToken = idToken;
        }

        public virtual string Id { get; }

        public virtual string IdToken { get; }
    }

    public class GoogleSignInResult
    {
        internal GoogleSignInResult(GoogleSignInAccount account)
        {
            SignInAccount = account;
        }

        /// <summary>
        /// Success here is only having an account. The library's result also carries a Status,
        /// which this stub leaves out.
        /// </summary>
        public virtual bool IsSuccess => SignInAccount != null;

        public virtual GoogleSignInAccount SignInAccount { get; }
    }

    public interface IGoogleSignInApi
    {
        Intent GetSignInIntent(GoogleApiClient client);
        GoogleSignInResult GetSignInResultFromIntent(Intent data);
    }

    class GoogleSignInApiImplementation : IGoogleSignInApi
    {
        /// <summary>
        /// The action of the outside sign-in activity, as `screen` shows it.
        /// </summary>
        public const string SignInAction = "com.google.android.gms.auth.GOOGLE_SIGN_IN";

        public Intent GetSignInIntent(GoogleApiClient client)
        {
            var intent = new Intent(SignInAction);
            var options = client.SignInOptions;
            if (options != null)
            {
                intent.PutExtra("serverClientId", options.ServerClientId);
                intent.PutExtra("requestEmail", options.RequestEmail);
            }
            return intent;
        }

        public GoogleSignInResult GetSignInResultFromIntent(Intent data)
        {
            string id = data?.GetStringExtra("id");
            string idToken = data?.GetStringExtra("idToken");
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(idToken))
                return new GoogleSignInResult(null);
            return new GoogleSignInResult(new GoogleSignInAccount(id, idToken));
        }
    }
}
