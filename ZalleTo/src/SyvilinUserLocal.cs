/*
 * Describes a local SQLite table of a user's account, subscription and preference fields, keyed by
 * MWuserID. The MaxLength attributes set the declared sizes of the capped text columns in the
 * table that sqlite-net creates.
 */
using System;
using SQLite;

namespace ZalleTo
{
    public class SyvilinUserLocal
    {
        [MaxLength(50)]
        public string MWemail { get; set; }
        [MaxLength(50)]
        public string MWpassword { get; set; }
        [MaxLength(50)]
        public string MWfirstName { get; set; }
        [MaxLength(50)]
        public string MWlastName { get; set; }
        /// <summary>
        /// Because MWuserID is the primary key, there can be only one row per user. A second insert
        /// with the same id fails, and sqlite-net's Update and Delete locate the row by this value.
        /// </summary>
        [PrimaryKey]
        public int MWuserID { get; set; }
        public short MWSubscriptionType { get; set; }
        /// <summary>
        /// A DateTime field that is never assigned holds DateTime.MinValue, which DataHelper.IsNull
        /// reports as null.
        /// </summary>
        public DateTime MWSubscriptionEndDate { get; set; }
        public DateTime MWlastLogin { get; set; }
        public Int32 MWtodayLogins { get; set; }
        public short MWadmin { get; set; }
        public short MWadminMonthly { get; set; }
        public short MWadminAnnual { get; set; }
        public Boolean MWstudent { get; set; }
        public Int32 MWadminID { get; set; }
        public string MWusedPromo { get; set; }
        public Boolean MWstudentStepAccess { get; set; }
        public DateTime MWsignupDate { get; set; }
        [MaxLength(50)]
        public string MWaffiliateCode { get; set; }
        public Int32 MWtotalMobileLogins { get; set; }
        public Int16 MWstepDetail { get; set; }
        public Int16 MWexampleDifficulty { get; set; }
        public Int16 MWroundVar { get; set; }
        public Int64 FBID { get; set; }
        public string GoogleID { get; set; }
        public string MWsignupDevice { get; set; }
        public Int16 MWSubscriptionSource { get; set; }
        public string MWSubscriptionID { get; set; }
        public Boolean MWunsubscribe { get; set; }
        [MaxLength(255)]
        public string MWAnonUserID { get; set; }
        public Int32 MWtestID { get; set; }
        public string Token { get; set; }
    }
}
