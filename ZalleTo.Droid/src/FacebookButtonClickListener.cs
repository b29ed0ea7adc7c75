/*
 * Passes clicks on the view it is attached to into CreateAccountActivity.FacebookClicked, which
 * shows the loading indicator.
 */
using System;

namespace ZalleTo.Droid
{
	public class FacebookButtonClickListener : Java.Lang.Object, Android.Views.View.IOnClickListener
	{
		private CreateAccountActivity Activity;

		public FacebookButtonClickListener(CreateAccountActivity activity)
		{
			Activity = activity;
		}

		public void OnClick(Android.Views.View v)
		{
			Activity.FacebookClicked();
		}
	}
}
