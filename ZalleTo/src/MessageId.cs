/*
 * Numbers the message ids; each value is set explicitly, so a name's place in the list never
 * changes its number.
 */
namespace ZalleTo {
public enum MessageId {
NotSet = 0,
/// <summary>
/// Every name here has its own number, unlike the aliased names in this namespace's other enums, so
/// converting a number back gives exactly one name; the numbers leave gaps, and casting a missing
/// one such as 45 succeeds but matches no name.
/// </summary>
ErrorGeneric = 10,

ErrorEmailEmpty = 20,
ErrorEmailInvalid = 21,

ErrorEmailTaken = 22,

ErrorEmailUnchanged = 23,

ErrorPasswordEmpty = 30,

ErrorPasswordInvalid = 31,
ErrorPasswordIncorrect = 32,
ErrorPasswordShort = 33,
ErrorPasswordMismatch = 34,
ErrorPasswordOutdated = 36,
ErrorUserNotFound = 40,
/// <summary>
/// At 35 it falls between ErrorPasswordMismatch (34) and ErrorPasswordOutdated (36), even though it
/// is declared after ErrorUserNotFound (40).
/// </summary>
ErrorDateInvalid = 35,
ErrorPasswordSimple = 37,
ErrorFacebookEmailNotProvided = 41,
FailureUnauthorizedUser = 42,
ErrorCredentialsInvalid = 43,
ErrorInvalidUser = 44,
FailureEmailUpdate = 50,
ErrorLoginFailed = 60,
ErrorEmailIsFacbookUser = 61,
ErrorInvalidGoogleAccessToken = 62,
ErrorSubscriptionExists = 68,
ErrorRecurlyGeneric = 70,
ErrorRecurlyCardDeclined = 71,
ErrorRecurlyFraud = 72,
ErrorRecurlyInvalidData = 73,
ErrorRecurlyFraudAttempts = 74,
ErrorRecurlyInsufficientFunds = 75,
ErrorRecurlyCardExpired = 76,
ErrorRecurlyCallIssuer = 77,
ErrorRecurlyDuplicateTrans = 78,
ErrorRecurlyBadPaymentMethod = 79,
ErrorRecurlyGatewayTimeout = 80,
ErrorRecurlyNotCancelled = 81,
ErrorSubscriptionUsed = 82,
ErrorUserSessionExpired = 110,
// Client-side failures and the names the Android screens use; the numbers are this build's own.
DataServiceError = 120,
SignInError = 121,
ForgotPasswordAlreadyAuthenticated = 122,
AccountInfoInvalid = 130,
E011_107 = 131,
E011_108 = 132,
E012_110 = 133,
E021_105 = 134,
EmailAlreadyExists = 135,
EmailInvalid = 136,
EmailInvalidSimple = 137,
EmailNotFound = 138,
EmailTaken = 139,
InvalidEmail = 140,
InvalidPassLU = 141,
InvalidPassN = 142,
PasswordCheckMismatch = 143,
PasswordEmpty = 144,
PasswordIncorrect = 145,
PasswordInvalidNew = 146,
PasswordInvalidSimple = 147,
PasswordNewInvalid = 148,
PasswordSimple = 149,
PlayStoreSubscriptionAlreadyUsed = 150,
SubscriptionAlreadyUsed = 151,
SubscriptionUsed = 152,
TooSimplePassword = 153,
UserNotFound = 154,
authRequired = 155,
ebooksOutOfSolutions = 156,
forgotPasswordSignInUsingFB = 157,
google = 158,
userNotFound = 159
}
}
