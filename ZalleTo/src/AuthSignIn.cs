/*
 * Request bodies for the account calls in API, serialised by Newtonsoft with each property name as
 * its JSON key. The subscription fields are all strings, so end dates and types travel as text.
 */
using Newtonsoft.Json;

namespace ZalleTo
{
    /// <summary>
    /// The constructor sets email, password and device. API.signUp and API.signIn overwrite
    /// anonUserId from Config, and only signUp sets version.
    /// </summary>
    public class signInUpData
    {
        public string email { get; set; }
        public string password { get; set; }
        public string device { get; set; }
        public string subSource { get; set; }
        public string subType { get; set; }
        public string subEndDate { get; set; }
        public string subId { get; set; }
        public string anonUserId { get; set; }
        public string version { get; set; }
        public signInUpData(string _email, string _password, string _device)
        {
            email = _email;
            password = _password;
            device = _device;
        }
    }

    /// <summary>
    /// Uses snake_case property names such as first_name and updated_time, which serialise under
    /// exactly those keys.
    /// </summary>
    public class authFBData
    {
        public string id { get; set; }
        public string first_name { get; set; }
        public string gender { get; set; }
        public string last_name { get; set; }
        public string link { get; set; }
        public string locale { get; set; }
        public string name { get; set; }
        public string timezone { get; set; }
        public string updated_time { get; set; }
        public string verified { get; set; }
        public string email { get; set; }
    }

    /// <summary>
    /// Token-only body for API.signInFacebook; anonUserId is overwritten there from Config.
    /// </summary>
    public class signInFacebookData
    {
        public string userToken { get; set; }
        public string anonUserId { get; set; }
        public string promoCode { get; set; }
    }

    /// <summary>
    /// Profile-based body for API.signInFB: the Facebook id, names, email and optional subscription
    /// fields.
    /// </summary>
    public class signInFBData
    {
        public string fbid { get; set; }
        public string email { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string device { get; set; }
        public string subSource { get; set; }
        public string subType { get; set; }
        public string subEndDate { get; set; }
        public string subId { get; set; }
        public string anonUserId { get; set; }
    }

    /// <summary>
    /// Body for API.signInGoogle, carrying the Google id and ID token plus optional subscription
    /// fields and promoCode.
    /// </summary>
    public class signInGoogleData
    {
        public string platform { get; set; }
        public string googleId { get; set; }
        public string idToken { get; set; }
        public string device { get; set; }
        public string subId { get; set; }
        public string subSource { get; set; }
        public string subType { get; set; }
        public string subEndDate { get; set; }
        public string anonUserId { get; set; }
        public string promoCode { get; set; }
    }

    /// <summary>
    /// Body for API.signInApple, identified by userIdentifier and email.
    /// </summary>
    public class signInAppleData
    {
        public string platform { get; set; }
        public string email { get; set; }
        public string userIdentifier { get; set; }
        public string device { get; set; }
        public string subId { get; set; }
        public string subSource { get; set; }
        public string subType { get; set; }
        public string subEndDate { get; set; }
        public string anonUserId { get; set; }
    }

    public class forgotPasswordData
    {
        public string email { get; set; }
    }
}
