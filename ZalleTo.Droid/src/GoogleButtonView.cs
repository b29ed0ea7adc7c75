/*
 * A RelativeLayout that inflates view_googlesigninbutton into itself from whichever of its three
 * constructors runs, so code and XML layouts both get the same button content.
 */
using Android.Content;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZalleTo.Droid
{
	public class GoogleButtonView : RelativeLayout
	{
		public GoogleButtonView(Context context) : base(context)
		{
			Init();
		}

		public GoogleButtonView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Init();
		}

		public GoogleButtonView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Init();
		}

		protected void Init()
		{
			View.Inflate(Context, Resource.Layout.view_googlesigninbutton, this);
		}
	}
}
