/*
 * Keeps one user record of the older format in the local SyvilinUserLocal table and can move it
 * into a UserStateDTO. getLocal reads at most one row and maps it to this type through the static
 * populate. saveLocal maps it back through the instance populate and replaces the whole table with
 * that one row. The two enum properties are stored as short values and cast back on reading. Each
 * database call catches and logs its own exception, so a failed read yields a default object and a
 * failed write or delete never reaches the caller.
 */
using System;
using System.Threading.Tasks;

namespace ZalleTo
{
    /// <summary>
    /// The user record of the app's earlier versions, kept in SyvilinUserLocal. The current app
    /// keeps its user in UserStateDTO; migrateLocalToUserState carries an old user over once.
    /// </summary>
    public class SyvilinUserDTO
    {
        /// <summary>
        /// Fills every property except FBID with a DataHelper null marker or NotSet, so a new
        /// object stands for no user; FBID keeps the long default 0.
        /// </summary>
        public SyvilinUserDTO()
        {
            MWuserID = DataHelper.Int32Null;
            MWemail = DataHelper.StringNull;
            MWSubscriptionSource = SubscriptionSources.NotSet;
            MWSubscriptionType = SubscriptionTypes.NotSet;
            MWSubscriptionID = DataHelper.StringNull;
            MWSubscriptionEndDate = DataHelper.DateTimeNull;
            MWAnonUserID = DataHelper.StringNull;
            MWaffiliateCode = DataHelper.StringNull;
            GoogleID = DataHelper.StringNull;
            Token = DataHelper.StringNull;
        }

        public int MWuserID { get; set; }
        public string MWemail { get; set; }
        public SubscriptionSources MWSubscriptionSource { get; set; }
        public SubscriptionTypes MWSubscriptionType { get; set; }
        public string MWSubscriptionID { get; set; }
        public DateTime MWSubscriptionEndDate { get; set; }
        public string MWAnonUserID { get; set; }
        public string MWaffiliateCode { get; set; }
        public long FBID { get; set; }
        public string GoogleID { get; set; }
        public string Token { get; set; }

        /// <summary>
        /// Only the user id decides here: FBID, GoogleID and Token play no part, so a record
        /// holding those but a zero id counts as signed out.
        /// </summary>
        public bool isSignedIn()
        {
            return MWuserID != 0;
        }

        /// <summary>
        /// Never returns null: with an empty table, a failed query or a row count other than one,
        /// the default object built first is returned unchanged.
        /// </summary>
        public static SyvilinUserDTO getLocal()
        {
            SyvilinUserDTO user = new SyvilinUserDTO();
            try
            {
                var list = DataLocalHelper.GetConnection().Query<SyvilinUserLocal>("SELECT * FROM SyvilinUserLocal LIMIT 1");
                if (list.Count == 1)
                {
                    user = populate(list[0]);
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinUserDTO.getLocal", ex);
            }
            return user;
        }

        public void saveLocal()
        {
            try
            {
                var db = DataLocalHelper.GetConnection();
                // Clearing the table before the insert keeps it to a single row, the one that
                // getLocal's LIMIT 1 reads back.
                db.DeleteAll<SyvilinUserLocal>();
                db.Insert(this.populate());
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinUserDTO.saveLocal", ex);
            }
        }

        public static void deleteLocal()
        {
            try
            {
                DataLocalHelper.GetConnection().DeleteAll<SyvilinUserLocal>();
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinUserDTO.deleteLocal", ex);
            }
        }

        /// <summary>
        /// Saves locally, and with updateServer also sends the user to the server.
        /// </summary>
        public void Save(bool updateServer)
        {
            // saveLocal logs and swallows its own errors, so the server request below is still
            // sent when the local save failed.
            saveLocal();
            if (updateServer)
            {
                // The object itself is handed to ApiClient as the request data, with no retry on
                // failure; any result of Invoke is not used here.
                var apiClient = new ApiClient(ApiClient.Service.ApiGeneral, ApiClient.Endpoint.SaveUser, this, retryonfail:false);
                apiClient.Invoke();
            }
        }

        /// <summary>
        /// Turns a signed-in old user into the local user state and removes the old record, so the
        /// migration runs once. Returns null when there is no signed-in old user.
        /// </summary>
        public static Task<UserStateDTO> migrateLocalToUserState()
        {
            var user = getLocal();
            if (!user.isSignedIn())
            {
                return Task.FromResult<UserStateDTO>(null);
            }
            // MWSubscriptionID has no counterpart in this initializer, so it is not carried into
            // the user state.
            var userState = new UserStateDTO()
            {
                userId = user.MWuserID,
                email = user.MWemail,
                fbid = user.FBID,
                GoogleId = user.GoogleID,
                mwAnonUserId = user.MWAnonUserID,
                MWaffiliateCode = user.MWaffiliateCode,
                token = user.Token,
                subEndDate = user.MWSubscriptionEndDate,
                MWSubscriptionSource = user.MWSubscriptionSource,
                MWSubscriptionType = user.MWSubscriptionType
            };
            // Saving the new state before deleting the old row means that a stop between the two
            // steps leaves the old user to be migrated again rather than lost. After the delete,
            // later calls find no signed-in user and return null.
            userState.saveLocal();
            deleteLocal();
            return Task.FromResult(userState);
        }

        private SyvilinUserLocal populate()
        {
            return new SyvilinUserLocal()
            {
                MWuserID = this.MWuserID,
                MWemail = this.MWemail,
                MWSubscriptionSource = (short)this.MWSubscriptionSource,
                MWSubscriptionType = (short)this.MWSubscriptionType,
                MWSubscriptionID = this.MWSubscriptionID,
                MWSubscriptionEndDate = this.MWSubscriptionEndDate,
                MWAnonUserID = this.MWAnonUserID,
                MWaffiliateCode = this.MWaffiliateCode,
                FBID = this.FBID,
                GoogleID = this.GoogleID,
                Token = this.Token
            };
        }

        /// <summary>
        /// The stored shorts are cast straight to the enums, with no check that the value is a
        /// defined member.
        /// </summary>
        private static SyvilinUserDTO populate(SyvilinUserLocal _user)
        {
            return new SyvilinUserDTO()
            {
                MWuserID = _user.MWuserID,
                MWemail = _user.MWemail,
                MWSubscriptionSource = (SubscriptionSources)_user.MWSubscriptionSource,
                MWSubscriptionType = (SubscriptionTypes)_user.MWSubscriptionType,
                MWSubscriptionID = _user.MWSubscriptionID,
                MWSubscriptionEndDate = _user.MWSubscriptionEndDate,
                MWAnonUserID = _user.MWAnonUserID,
                MWaffiliateCode = _user.MWaffiliateCode,
                FBID = _user.FBID,
                GoogleID = _user.GoogleID,
                Token = _user.Token
            };
        }
    }
}
