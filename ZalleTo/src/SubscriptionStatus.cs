/*
 * Numbers the subscription states; NotSet is 0, the default for unassigned values.
 */
namespace ZalleTo {
public enum SubscriptionStatus {
NotSet = 0,
Active = 1,
Paused = 2,
Cancelled = 3,
Expired = 4,
NonVerified = 5,
PausePending = 6,
Inactive = 7,
Revoked = 8
}
}
