/*
 * A Button subclass that carries a two-way bindable checked flag, false by default.
 */
using Xamarin.Forms;

namespace ZalleTo
{
	public class Checkbox : Button
	{
		public static readonly BindableProperty CustomIsChecked = BindableProperty.Create ("isChecked", typeof(bool), typeof(Checkbox), false, BindingMode.TwoWay);
		public bool isChecked {
			get { return (bool)GetValue (CustomIsChecked); }
			set { SetValue (CustomIsChecked, value); }
		}

		/// <summary>
		/// The setter stores through SetValue, so bindings see the initial value.
		/// </summary>
		public Checkbox (bool _isChecked = false)
		{
			isChecked = _isChecked;
		}
	}
}
