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
ASecureCart = 5,
Syvilin = 6,
SearchPartner = 7,
Admin = 8,
// The store names the Android screens use
Android = GooglePlay,
iOS = iTunes,
Web = Recurly
	}
}
