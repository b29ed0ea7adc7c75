namespace ZalleTo {
using System.Net.Http;
using Newtonsoft.Json;

/// <summary>
/// Success is zero here, unlike ResponseStatuses where zero means NotSet.
/// </summary>
public enum APIResultCode {
Success = 0,
Failure = 1,
Error = 2
}
}
