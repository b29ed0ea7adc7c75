/*
 * Builds an invite link for the current user and shortens it through FirebaseClient.
 * CreateShareLink reads the local user state and the anonUserId config value and adds them as uid
 * and auid to a base address. ShareLinkUrl picks that address from the host config value.
 * CreateShareLink then wraps the result with app package, minimum-version and social-preview
 * parameters and sends it to the shortening call. The static fields supply those parameters.
 */
using System;
using System.Net;

namespace ZalleTo
{
    public static class ShareLinkHelper
    {
        /// <summary>
        /// Enum.Parse throws when the host setting is not a HostType member name, and the match is
        /// case-sensitive, so the config value must name a member exactly. A member without its own
        /// case falls back to the default address.
        /// </summary>
        private static string ShareLinkUrl()
        {
            HostType host = (HostType)System.Enum.Parse(typeof(HostType), Config.Get("host"));
            string hostUrl;
            switch (host)
            {
                case HostType.Live: hostUrl = "https://www.solver.example/appshare"; break;
                case HostType.Test3: hostUrl = "https://test3.solver.example/appshare"; break;
                case HostType.QATest1: hostUrl = "https://qatest1.solver.example/appshare"; break;
                case HostType.QATest2: hostUrl = "https://qatest2.solver.example/appshare"; break;
                case HostType.QATest3: hostUrl = "https://qatest3.solver.example/appshare"; break;
                case HostType.QATest4: hostUrl = "https://qatest4.solver.example/appshare"; break;
                case HostType.QATest5: hostUrl = "https://qatest5.solver.example/appshare"; break;
                case HostType.QATest6: hostUrl = "https://qatest6.solver.example/appshare"; break;
                case HostType.TestSolver: hostUrl = "https://solverdevsolver.solver.example/appshare"; break;
                case HostType.Local: hostUrl = "https://localhost:44300/appshare"; break;
                default: hostUrl = "https://www.solver.example/appshare"; break;
            }
            return hostUrl;
        }



        public static String ShareRoot = "https://app.solver.example/AppInvite/";
        public static String AndroidPackageName = "com.galmevex.syvilin.android";
        public static String AndroidMinimumVersion = "205"; //android min build number
        public static String iOSMinimumVersion = "3.3.6"; //ios min version
        public static String iOSBundleId = "com.galmevex.syvilin";
        public static String iOSAppStoreId = "YOUR_IOS_APP_STORE_ID";
        /// <summary>
        /// These localized strings are read once, when the static fields initialize on first use of
        /// the class, so a later culture change does not reach them.
        /// </summary>
        public static String SocialTitle = Globals.GetLocalizedString("share_title");
        public static String SocialDescription = Globals.GetLocalizedString("share_description");
        public static String SocialImage = "https://www.solver.example/images/logo01.jpg";
        
        /// <summary>
        /// Only the long link and the three social fields are URL-encoded; package names and
        /// version numbers are appended as they are. The call waits on .Result, so the calling
        /// thread blocks until the shortener answers, and a faulted task surfaces as an
        /// AggregateException.
        /// </summary>
        public static String CreateShareLink()
        {
            UserStateDTO userState = UserStateDTO.getLocal();

            // Example: userId 42 and anonUserId abc give the base address followed by
            // ?uid=42&auid=abc. That whole string is then encoded into the link parameter, so its
            // own ? and & do not split the outer query.
            String longUrl = ShareLinkUrl() + "?uid=" + userState.userId.ToString() + "&auid=" + Config.Get("anonUserId");

            //call to get firebase url
            String url = FirebaseClient.getShortenedLink(ShareRoot
                + "?link=" + WebUtility.UrlEncode(longUrl)
                + "&apn=" + AndroidPackageName
                + "&isi=" + iOSAppStoreId
                + "&ibi=" + iOSBundleId
                + "&amv=" + AndroidMinimumVersion //android min build number
                + "&imv=" + iOSMinimumVersion //ios min version
                + "&st=" + WebUtility.UrlEncode(SocialTitle)
                + "&sd=" + WebUtility.UrlEncode(SocialDescription)
                + "&si=" + WebUtility.UrlEncode(SocialImage)).Result;

            return url;
        }
    }
}
