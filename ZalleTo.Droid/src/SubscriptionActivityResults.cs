namespace ZalleTo.Droid
{
    /// <summary>
    /// Request codes SubscriptionActivity starts its sub-screens with; each is that screen's own
    /// activity id, so OnActivityResult can tell which one returned.
    /// </summary>
    public enum SubscriptionActivityResults
    {
        EmailUpdated = EmailActivity.activityId,
        PasswordUpdated = PasswordActivity.activityId
    }
}
