/*
 * More plain payload classes whose public auto-properties carry request data such as history
 * paging, topic searches, surveys, invites, attribution, credits, subscriber updates and log
 * entries. Three classes add parameterless constructors that set their string properties to null,
 * the state those properties already have by default. Nothing here validates values or links one
 * class to another.
 */
using System;
using System.Net.Http;

namespace ZalleTo
{
	#region API Request Classes

	/// <summary>
	/// datePointer and count are strings, so a date and a number travel as text here.
	/// </summary>
	public class historyRequestData
	{
		public string userId { get; set; }
		public string datePointer { get; set; }
		public string subject { get; set; }
		public string count { get; set; }
	}

	public class topicAbandonRequestData
	{
		public string anonUserId { get; set; }
		public string subject { get; set; }
		public string problemText { get; set; }
		public string platform { get; set; }

		/// <summary>
		/// moreTopics defaults to false and searchText to null when not set.
		/// </summary>
		public bool moreTopics { get; set; }
        public string searchText { get; set; }
	}

	/// <summary>
	/// roomId, topicStartIndex and topicCount are ints that read as 0 when unset, so an unset
	/// request asks from index 0 with a count of 0.
	/// </summary>
	public class topicPagedRequestData
	{
		public string subject { get; set; }
		public string asciiMath { get; set; }
		public string mathML { get; set; }
        public bool allTopics { get; set; }
        public int roomId { get; set; }
		public int topicStartIndex { get; set; }
		public int topicCount { get; set; }
	}

    public class LoggedError
    {
        public string url { get; set; }
        public string errorMessage { get; set; }
        public string platform { get; set; }
    }

    public class topicSurveyData
	{
		public string anonUserId { get; set; }
		public string userId { get; set; }
		public string subject { get; set; }
		public string inputText { get; set; }
        public string presentationMathML { get; set; }
		public string culture { get; set; }
        public string comments { get; set; }
        public string device { get; set; }
	}

	public class clickAppReviewData
	{
		public bool Clicked { get; set; }
    }

    public class UserIdData
    {
        public string userId { get; set; }
    }

    public class ClearHistoryRequest
    {
        public string userId { get; set; }

        /// <summary>
        /// Sets userId to null explicitly, the same value a string auto-property already holds, so
        /// a new instance carries no user.
        /// </summary>
        public ClearHistoryRequest()
        {
            userId = null;
        }
    }

    public class AddAppInviteRequest
    {
        public string senderId { get; set; }
        public string senderAnonUserId { get; set; }

        /// <summary>
        /// Both ids start null; a caller sets whichever of the registered or anonymous sender ids
        /// it has.
        /// </summary>
        public AddAppInviteRequest()
        {
            senderId = null;
            senderAnonUserId = null;
        }
    }

    public class AddAppInviteReceiptRequest
    {
        public string senderAnonuserId { get; set; }
        public string recipientAnonUserId { get; set; }

        public AddAppInviteReceiptRequest()
        {
            senderAnonuserId = null;
            recipientAnonUserId = null;
        }
    }

    public class addiOSAttributionRequest
    {
        /// <summary>
        /// AnonUserId is a long here, whereas the other classes in this file carry anonymous user
        /// ids as strings.
        /// </summary>
        public long AnonUserId { get; set; }
        public string Payload { get; set; }
    }

    public class getCreditsForUserRequest
    {
        public int UserID { get; set; }
        public CreditType Type { get; set; }
    }

    /// <summary>
    /// userId is an int, and every other member is a string that stays null unless set, so a
    /// request may fill only the fields for one sign-in method.
    /// </summary>
    public class UpdateAnonymousSubscriberRequest
    {
        public int userId { get; set; }
        public string platform { get; set; }
        public string fbId { get; set; }
        public string googleId { get; set; }
        public string googleIdToken { get; set; }
        public string appleIdentifier { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string version { get; set; }
        public string device { get; set; }
    }

    /// <summary>
    /// Four string fields, each null by default, for one tagged message tied to a user or an
    /// anonymous user.
    /// </summary>
    public class Log
    {
        public string anonUserId { get; set; }
        public string userId { get; set; }
        public string tag { get; set; }
        public string message { get; set; }
    }
	#endregion

}
