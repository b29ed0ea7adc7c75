/*
 * A relative layout that fills itself with the facebook_button layout; all three standard view
 * constructors call Init, so the content is there however Android creates the view.
 */
using Android.Widget;
using Android.Content;
using Android.Util;
using Android.Views;

namespace ZalleTo.Droid
{
	public class FacebookButtonView : RelativeLayout
	{
		public FacebookButtonView (Context context) : base(context)
		{
			Init();
		}
		public FacebookButtonView (Context context, IAttributeSet attrs) : base(context, attrs) {
			Init();
		}
		public FacebookButtonView (Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle){
			Init();
		}

		protected void Init() {
            Inflate(Context, Resource.Layout.facebook_button, this);
		}
			
	}
}
