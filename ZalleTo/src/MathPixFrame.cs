using Xamarin.Forms;

namespace ZalleTo
{
    /// <summary>
    /// The frame under the crop tool; the platform renderer draws the form's photo in it.
    /// </summary>
    public class MathPixFrame : Frame
    {
        public MathPixForm Form { get; set; }

        public MathPixFrame(MathPixForm form)
        {
            this.Form = form;
        }
    }
}
