/*
 * A Button subclass holding a two-way bindable checked flag whose default is false.
 */
using Xamarin.Forms;

namespace ZalleTo
{
	public class RadioButton : Button
	{
		public static readonly BindableProperty CustomIsChecked = BindableProperty.Create ("isChecked", typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay);
		public bool isChecked {
			get { return (bool)GetValue (CustomIsChecked); }
			set { SetValue (CustomIsChecked, value); }
		}

		/// <summary>
		/// Setting through the property writes via SetValue, so bound values get the starting
		/// state.
		/// </summary>
		public RadioButton (bool _isChecked = false)
		{
			isChecked = _isChecked;
		}
	}
}
