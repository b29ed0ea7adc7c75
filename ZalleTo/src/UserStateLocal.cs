/*
 * Describes the one-row SQLite table that UserStateDTO.saveLocal, getLocal and deleteLocal use. It
 * mirrors the DTO's fields, with the three subscription enums narrowed to short.
 */
using SQLite;
using System;

namespace ZalleTo
{
    // UserState
    public class UserStateLocal
    {
        /// <summary>
        /// userId is the key that sqlite-net's Delete uses. saveLocal clears the table before
        /// inserting, so a default row with userId 0 does not collide on insert.
        /// </summary>
        [PrimaryKey]
        public int userId { get; set; }
        [MaxLength(50)]
        public string email { get; set; }
        public int mwadminId { get; set; }
        public long fbid { get; set; }
        public string googleId { get; set; }
        public string mwAnonUserId { get; set; }
        public string MWaffiliateCode { get; set; }
        public string token { get; set; }
        public DateTime subEndDate { get; set; }
        public DateTime nextBillingDate { get; set; }
        public bool isSubscribed { get; set; }
        public  int subscriptionId { get; set; }
        public short MWSubscriptionSource { get; set; }
        public short MWSubscriptionType { get; set; }
        public short SubscriptionStatus { get; set; }
        public UserRoles userRoles { get; set; }
    }
}
