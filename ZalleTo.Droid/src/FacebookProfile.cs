/*
 * Holds the profile fields that Json.NET fills from the Facebook Graph response in
 * SignInUpActivity.
 */
namespace ZalleTo.Droid
{
    public class FacebookProfile
    {
        public string access_token { get; set; }
        public string id { get; set; }
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
    }
}
