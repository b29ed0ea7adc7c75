/*
 * Holds the signed-in user's subscription state, answers role and sign-in questions about it, and
 * keeps it in step with a one-row local SQLite table and a remote user service. getLocal reads the
 * stored row into a new instance, and saveLocal replaces the stored row with this instance.
 * refreshUserState asks the service for fresh state and either copies it into this instance and
 * saves it, or deletes the stored row when the session has expired. The three private populate
 * overloads convert between this type and UserStateLocal, which stores the subscription enums as
 * shorts.
 */
using System;

namespace ZalleTo
{
    public  class UserStateDTO
    {
        /// <summary>
        /// Starts each field at its DataHelper "null" value, or at NotSet or None for the enums, so
        /// a new instance reads as signed out. GoogleId is the only property left null.
        /// </summary>
        public UserStateDTO()
        {
            userId = DataHelper.Int32Null;
            email = DataHelper.StringNull;
            mwadminId = DataHelper.Int32Null;
            fbid = DataHelper.Int32Null;
            mwAnonUserId = DataHelper.StringNull;
            MWaffiliateCode = DataHelper.StringNull;
            token = DataHelper.StringNull;
            subEndDate = DataHelper.DateTimeNull;
            nextBillingDate = DataHelper.DateTimeNull;
            isSubscribed = DataHelper.BooleanNull;
            subscriptionId = DataHelper.Int32Null;
            MWSubscriptionSource = SubscriptionSources.NotSet;
            MWSubscriptionType = SubscriptionTypes.NotSet;
            SubscriptionStatus = SubscriptionStatus.NotSet;
            UserRoles = UserRoles.None;
        }

        public int userId { get; set; }
        public string email { get; set; }
        public int mwadminId { get; set; }
        public long fbid { get; set; }
        public string GoogleId { get; set; }
        public string mwAnonUserId { get; set; }
        public string MWaffiliateCode { get; set; }
        public string token { get; set; }
        public DateTime subEndDate { get; set; }
        public DateTime nextBillingDate { get; set; }
        public bool isSubscribed { get; set; }
        public  int subscriptionId { get; set; }
        public SubscriptionSources MWSubscriptionSource { get; set; }
        public SubscriptionTypes MWSubscriptionType { get; set; }
        public SubscriptionStatus SubscriptionStatus { get; set; }
        public UserRoles UserRoles { get; set; }

        public bool isSignedIn()
        {
            // A userId of 0, the value the constructor assigns, means not signed in. Any other id,
            // including a negative one, counts as signed in.
            return userId != 0;
        }

        public bool isAnonymousSubscriber()
        {
           
            // True only when the StepByStep role is set and the email ends with "@syvilin". Both
            // conditions must hold.
            return HasRole(UserRoles.StepByStep) && email.EndsWith("@syvilin");

        }

        // Does the user have an active subscription?
        public bool hasSubscription()
        {
            // A subscription is judged by the StepByStep role alone; isSubscribed and subEndDate
            // are not consulted.
            return HasRole(UserRoles.StepByStep);
        }

        // Is the user active without a subscription?
        public bool wasSubscribed()
        {
            // True for any subEndDate later than the first day after DateTime.MinValue. The
            // constructor's default therefore reads false, while any real end date, past or
            // future, reads true.
            return subEndDate > DateTime.MinValue.AddDays(1);
        }

        public bool HasRole(UserRoles role)
        {
            // Enum.HasFlag requires every bit of role to be set in UserRoles. If the user holds
            // StepByStep plus another flag, HasRole(StepByStep) is true, but a role value
            // combining two flags needs both to be present.
            return UserRoles.HasFlag(role);
        }

        public void refreshUserState()
        {
            // Both guards log and return, so a signed-out instance or a missing connection leaves
            // the state unchanged.
            if (!isSignedIn())
            {
                Globals.LogMessage("[SYVILIN]", "Not signed in");
                return;
            }
            if (!DataSvcHelper.IsConnected())
            {
                Globals.LogMessage("[SYVILIN]", "DataSvc not connected");
                return;
            }
            var userState = new UserStateDTO();
            try
            {
                // The request takes userId from the stored row through getLocal, not from this
                // instance. It takes anonUserId from Config, which yields an empty string when
                // unset. getLocal also writes a default row if the table is empty.
                var requestData = new GetUserSubscriptionRequestData
                {
                    userId = getLocal().userId.ToString(),
                    anonUserId = Config.Get("anonUserId")
                };
                var rc = new ApiClient(ApiClient.Service.ApiUser, ApiClient.Endpoint.RefreshUserState, requestData, false);
                string jsonResult = rc.Invoke(true, 0);
                // Any exception from the call or from parsing, including a null response object,
                // lands in the catch below, where it is logged and leaves this instance unchanged.
                var response = Newtonsoft.Json.JsonConvert.DeserializeObject<UserStateResponse>(jsonResult);
                // Only Unauthorized paired with the expired-session message clears local storage.
                // Unauthorized with any other message matches none of the branches and changes
                // nothing.
                if (response.status == ResponseStatuses.Unauthorized && response.messageId == (int)MessageId.ErrorUserSessionExpired)
                {
                    Globals.LogMessage("[SYVILIN]","Error case hit");
                    // User was unauthorized. Delete localstorage
                    deleteLocal();
                    // deleteLocal clears only the stored row. This instance keeps its fields, so
                    // isSignedIn still returns true on it until a fresh instance is loaded.
                    Config.Set("userSessionExpired", "true");
                }
                else if (response.status == ResponseStatuses.Success)
                {
                    userState = response.userState;
                    // On success, the server's state is copied field by field into this instance
                    // and then written back, replacing the stored row.
                    populate(userState);
                    saveLocal();
                }
                else if (response.status == ResponseStatuses.Failure)
                {
                    // A Failure status changes no state; the exception the service sent back is
                    // only logged.
                    Globals.LogMessage("[SYVILIN]", "UserState failure");
                    Globals.LogException("ZalleTo.UserStateDTO.refreshUserState", response.exception);
                }
            }
            catch (Exception ex)
            {
                Globals.LogMessage("[SYVILIN]", ex.Message);
                Globals.LogException("ZalleTo.UserStateDTO.refreshUserState", ex);
            }
        }

        public static UserStateDTO getLocal()
        {
            // Returns a non-null instance in every case. A single stored row is converted. An
            // empty table gets a default row (userId 0) saved and returned. More than one row, or
            // a read error, yields defaults without touching the table.
            UserStateDTO _userstate = new UserStateDTO();
            try
            {
                var list = DataLocalHelper.GetConnection().Query<UserStateLocal>("SELECT * FROM UserStateLocal");
                if (list.Count == 1)
                {
                    _userstate = populate(list[0]);
                }
                else if (list.Count == 0)
                {
                    _userstate.saveLocal();
                    return _userstate;
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.UserState.getLocal", ex);
            }
            return _userstate;
        }

        public void saveLocal()
        {
            try
            {
                var db = DataLocalHelper.GetConnection();
                // Deleting every row before the insert keeps the table at one row, which getLocal
                // needs. The two steps are not in a transaction, so if Insert throws, the table is
                // left empty and the error is only logged.
                db.DeleteAll<UserStateLocal>();
                db.Insert(this.populate());
            }
            catch (Exception ex)
            {
                Globals.LogException("SyvilinMobile.SyvilinUser.saveLocal", ex);
            }
        }

        public static void deleteLocal()
        {
            try
            {               
                var db = DataLocalHelper.GetConnection();                
                // LIMIT 1 removes just the first row; since saveLocal keeps at most one, this
                // empties the table. Delete finds the row by its userId primary key.
                var list = db.Query<UserStateLocal>("SELECT * FROM UserStateLocal LIMIT 1");
                if (list.Count==1)
                {
                    db.Delete(list[0]);
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.UserState.deleteLocal", ex);
            }    
        }

        #region Local methods

        private UserStateLocal populate()
        {
            // Builds the storage row from this instance. The three subscription enums are cast to
            // short, while UserRoles is stored as the enum itself.
            UserStateLocal userState = new UserStateLocal();
            try
            {
                userState.userId = this.userId;
                userState.email = this.email;
                userState.fbid = this.fbid;
                userState.googleId = this.GoogleId;
                userState.isSubscribed = this.isSubscribed;
                userState.mwadminId = this.mwadminId;
                userState.mwAnonUserId = this.mwAnonUserId;
                userState.MWaffiliateCode = this.MWaffiliateCode;
                userState.token = this.token;
                userState.subEndDate = this.subEndDate;
                userState.nextBillingDate = this.nextBillingDate;
                userState.subscriptionId = this.subscriptionId;
                userState.MWSubscriptionSource = (short)this.MWSubscriptionSource;
                userState.MWSubscriptionType = (short)this.MWSubscriptionType;
                userState.SubscriptionStatus = (short)this.SubscriptionStatus;
                userState.userRoles = this.UserRoles;
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinUser.populate", ex);
                // The exception is logged here and rethrown, so a caller such as saveLocal catches
                // it and logs it a second time.
                throw ex;
            }
            return userState;
        }
        private static UserStateDTO populate(UserStateLocal _userState)
        {
            // Reverses the conversion above by casting each short column back to its enum. A
            // stored number with no matching enum member passes through the cast unchanged rather
            // than failing.
            UserStateDTO userState = new UserStateDTO();
            try
            {
                userState.userId = _userState.userId;
                userState.email = _userState.email;
                userState.fbid = _userState.fbid;
                userState.GoogleId = _userState.googleId;
                userState.isSubscribed = _userState.isSubscribed;
                userState.mwadminId = _userState.mwadminId;
                userState.mwAnonUserId = _userState.mwAnonUserId;
                userState.MWaffiliateCode = _userState.MWaffiliateCode;
                userState.token = _userState.token;
                userState.subEndDate = _userState.subEndDate;
                userState.nextBillingDate = _userState.nextBillingDate;
                userState.subscriptionId = _userState.subscriptionId;
                userState.MWSubscriptionSource = (SubscriptionSources)_userState.MWSubscriptionSource;
                userState.MWSubscriptionType = (SubscriptionTypes)_userState.MWSubscriptionType;
                userState.SubscriptionStatus = (SubscriptionStatus)_userState.SubscriptionStatus;
                userState.UserRoles = _userState.userRoles;
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.UserState.populate", ex);
                throw ex;
            }
            return userState;
        }

        private void populate(UserStateDTO _userState)
        {
            // Copies each field of the service's DTO into this instance, so refreshUserState
            // updates the caller's object in place rather than returning a new one.
            try
            {
                userId = _userState.userId;
                email = _userState.email;
                fbid = _userState.fbid;
                GoogleId = _userState.GoogleId;
                isSubscribed = _userState.isSubscribed;
                mwadminId = _userState.mwadminId;
                mwAnonUserId = _userState.mwAnonUserId;
                MWaffiliateCode = _userState.MWaffiliateCode;
                token = _userState.token;
                subEndDate = _userState.subEndDate;
                nextBillingDate = _userState.nextBillingDate;
                subscriptionId = _userState.subscriptionId;
                MWSubscriptionSource = _userState.MWSubscriptionSource;
                MWSubscriptionType = _userState.MWSubscriptionType;
                SubscriptionStatus = _userState.SubscriptionStatus;
                UserRoles = _userState.UserRoles;
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinUser.populate", ex);
                throw ex;
            }

        }
        #endregion
    }
}
