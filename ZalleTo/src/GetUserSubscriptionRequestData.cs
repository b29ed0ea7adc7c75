namespace ZalleTo
{
    // Used as form request data to the Check User Subscription.
    public class GetUserSubscriptionRequestData
    {
        /// <summary>
        /// The property names are the request field names, so renaming them changes what is sent.
        /// </summary>
        public string anonUserId { get; set; }
        public string userId { get; set; }
    }
}
