/*
 * A Button subclass whose constructor sets its font size to 45.
 */
using Xamarin.Forms;

namespace ZalleTo
{
    public class IconButton : Button
    {
        public const int Size = 50;

        public IconButton() : base()
        {
            FontSize = 45;
        }
    }
}
