/*
 * Declares the Xamarin.Forms application class; its constructor does nothing.
 */
using Xamarin.Forms;

namespace ZalleTo
{
    public class App : Application
    {
        public App()
        {
        }
    }
}
