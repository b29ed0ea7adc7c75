/*
 * Names receipt-check status codes; Valid is 0 and the others sit at 21000 and above.
 */
namespace ZalleTo {
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public enum IOSStatusCodes {
Valid = 0,
InvalidJSON = 21000,
InvalidReceipt = 21002,
Unauthenticated = 21003,
InvalidSharedSecret = 21004,
ServerUnavailable = 21005,
SubscriptionExpired = 21006,
TestEnvironment = 21007,
ProdEnvironment = 21008,
/// <summary>
/// Success equals Valid, so both names carry 0.
/// </summary>
Success = Valid
}
}
