namespace ZalleTo {
/// <summary>
/// Zero is NotSet, so a default value names no store.
/// </summary>
public enum SubscriptionSources {
NotSet = 0,
Recurly = 1,
GooglePlay = 2,
iTunes = 3,
Amazon = 4,
ASecureCart = 5
	}
}
