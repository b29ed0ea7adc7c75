/*
 * Contract that reports whether any connection, or a Wi-Fi one, is available.
 */
namespace ZalleTo {
using System.Net.Http;
using Newtonsoft.Json;
public interface IDataSvcHelper {
bool IsConnected();
bool IsWiFiConnected();
}
}
