// Stand-in for ModernHttpClient (NuGet does not serve it here): its NativeMessageHandler is the
// platform's HTTP handler; here it is the plain .NET HttpClientHandler.
namespace ModernHttpClient
{
    public class NativeMessageHandler : System.Net.Http.HttpClientHandler
    {
    }
}
