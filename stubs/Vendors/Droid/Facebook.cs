// Stand-in for the Facebook SDK binding (namespaces Xamarin.Facebook, Xamarin.Facebook.AppEvents, Xamarin.Facebook.Login,
// Xamarin.Facebook.Login.Widget). A tap on the LoginButton starts the outside Facebook login activity for a result;
// the login is the one that the host's `result CODE K=V ...` command delivers: OK with the extra "token"
// is a success that sets AccessToken.CurrentAccessToken, CANCELED a cancel, anything else an error.
// AppEventsLogger records each event in AppEventsLogger.Logged and sends nothing.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using Xamarin.Facebook.Login;

namespace Xamarin.Facebook
{
    public class AccessToken : Java.Lang.Object
    {
        public static AccessToken CurrentAccessToken { get; set; }

        internal AccessToken(string token)
        {
            Token = token;
        }

        public virtual string Token { get; }
    }

    public class FacebookException : Java.Lang.RuntimeException
    {
        public FacebookException(string message) : base(message)
        {
        }
    }

    public interface IFacebookCallback
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }

    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public class CallbackManagerFactory
    {
        public static ICallbackManager Create()
        {
            return new CallbackManager();
        }
    }

    class CallbackManager : ICallbackManager
    {
        readonly Dictionary<int, Func<int, Intent, bool>> callbacks = new Dictionary<int, Func<int, Intent, bool>>();

        internal void Register(int requestCode, Func<int, Intent, bool> callback)
        {
            callbacks[requestCode] = callback;
        }

        public bool OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            Func<int, Intent, bool> callback;
            return callbacks.TryGetValue(requestCode, out callback) && callback(resultCode, data);
        }
    }
}

namespace Xamarin.Facebook.Login
{
    public class LoginResult : Java.Lang.Object
    {
        internal LoginResult()
        {
        }
    }

    public class LoginManager : Java.Lang.Object
    {
        /// <summary>
        /// The request code of the outside login activity, and its action as `screen` shows it.
        /// </summary>
        internal const int LoginRequestCode = 0xFB00;
        internal const string LoginAction = "com.facebook.FacebookActivity";

        // Activity.RESULT_OK and RESULT_CANCELED.
        const int ResultOk = -1;
        const int ResultCanceled = 0;

        public static LoginManager Instance { get; } = new LoginManager();

        public virtual void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
        {
            ((CallbackManager)callbackManager).Register(LoginRequestCode, (resultCode, data) => OnLoginResult(resultCode, data, callback));
        }

        internal void LogIn(Activity activity, string[] permissions)
        {
            var intent = new Intent(LoginAction);
            intent.PutExtra("permissions", string.Join(",", permissions ?? new string[0]));
            activity.StartActivityForResult(intent, LoginRequestCode);
        }

        bool OnLoginResult(int resultCode, Intent data, IFacebookCallback callback)
        {
            string token = data?.GetStringExtra("token");
            if (resultCode == ResultOk && !string.IsNullOrEmpty(token))
            {
                AccessToken.CurrentAccessToken = new AccessToken(token);
                callback.OnSuccess(new LoginResult());
            }
            else if (resultCode == ResultCanceled)
            {
                callback.OnCancel();
            }
            else
            {
                callback.OnError(new FacebookException("Facebook login failed (result " + resultCode + ")."));
            }
            return true;
        }

        public virtual void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
    }
}

namespace Xamarin.Facebook.Login.Widget
{
    public class LoginButton : Button
    {
        string[] readPermissions;

        public LoginButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Click += (sender, e) => LoginManager.Instance.LogIn((Activity)Context, readPermissions);
        }

        public virtual void SetReadPermissions(params string[] permissions)
        {
            readPermissions = permissions;
        }
    }
}

namespace Xamarin.Facebook.AppEvents
{
    public class AppEventsLogger : Java.Lang.Object
    {
        /// <summary>
        /// Every event logged: its name ("Purchase AMOUNT CURRENCY" for a purchase) and its parameters.
        /// </summary>
        public static readonly List<KeyValuePair<string, Bundle>> Logged = new List<KeyValuePair<string, Bundle>>();

        public static AppEventsLogger NewLogger(Context context)
        {
            return new AppEventsLogger();
        }

        public virtual void LogEvent(string eventName, Bundle parameters)
        {
            lock (Logged)
                Logged.Add(new KeyValuePair<string, Bundle>(eventName, parameters));
        }

        public virtual void LogPurchase(Java.Math.BigDecimal purchaseAmount, Java.Util.Currency currency, Bundle parameters)
        {
            LogEvent("Purchase " + purchaseAmount + " " + currency.CurrencyCode, parameters);
        }
    }
}
