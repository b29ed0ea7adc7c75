namespace ZalleTo {
using System.Net.Http;
using Newtonsoft.Json;

/// <summary>
/// Success is zero here, unlike ResponseStatuses where zero means NotSet.
/// </summary>
public enum APIResultCode {
Success = 0,
Failure = 1,
Error = 2,
NetworkError = 3,
// The names the Android screens use
SUCCESS = Success,
success = Success,
ERROR = Error,
error = Error,
NO_CONNECTION = NetworkError
}
}
