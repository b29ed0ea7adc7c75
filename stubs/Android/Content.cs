// Stand-in of the Android host: the namespaces Android.Content and Android.Content.Res.
namespace Android.Content
{
    public abstract class Context
    {
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
    }
}
