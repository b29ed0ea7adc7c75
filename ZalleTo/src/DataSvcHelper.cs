using Xamarin.Forms;

namespace ZalleTo
{
    //
    // Forwards to the platform's IDataSvcHelper implementation
    //
    public static class DataSvcHelper
    {
        public static bool IsConnected()
        {
            return DependencyService.Get<IDataSvcHelper>().IsConnected();
        }
    }
}
