/*
 * Builds a scrollable offer screen for adding live tutoring and lays it out from the screen size
 * and platform flags passed to the constructor. Text comes from localized strings, and font sizes
 * are divided by a shared scale factor. The two buttons pass their clicks on to the
 * AddTutorHandler and NoThanksHandler events, so a caller subscribes to those events to react. The
 * price label and the refund note show placeholder text until the caller fills the two price
 * strings and then calls SetPrices.
 */
using System;
using Xamarin.Forms;
using Xam.Plugin.WebView.Abstractions;

namespace ZalleTo
{
	public class UpgradeTutorForm : ContentView
	{
		private Color darkGrey = Color.FromHex("999999");
		private Color syvilinBlue = Color.FromHex("738dc3");
		private Color syvilinGreen = Color.FromHex("008000");
		private Color lightGrey = Color.FromHex("EEEEEE");
		private Color lightBlue = Color.FromHex("EAEFF6");
		private Color darkerGrey = Color.FromHex("444444");
		public string MonthLabel { get; set; }
		public string YearLabel { get; set; }
		public decimal MonthlyPrice;
		public decimal MonthlyTutorPrice;
		public decimal AnnualPrice;
		public decimal AnnualTutorPrice;
		public string AdditionalTutoringPrice = "";
		public string NewTutoringPrice = "";
		public Label AdditionalPrice;
		public Label RefundNote;
		public event EventHandler AddTutorHandler;
		public event EventHandler NoThanksHandler;
		/// <summary>
		/// Divisor that GetFontSize applies to every font size; set from Globals in the constructor
		/// unless the screen is narrow.
		/// </summary>
		public decimal fontScale = 1;
		private UserStateDTO userstate;
		public bool isDroid;
		public string currencyCode;
		public UpgradeTutorForm (bool isAndroid = false, bool isIpad = false, int screenWidth = 350, int screenHeight = 400, bool isIPhoneX = false)
		{
			isDroid = isAndroid;
			userstate = UserStateDTO.getLocal ();
			fontScale = Globals.GetFontScale ();
			// Wide screens cap the label width at 480, and narrower ones use 90 percent of the
			// width, so 350 gives 315.
			double labelWidth = screenWidth > 520 ? 480 : screenWidth * 0.9;
			int buttonWidth =  280;
			if (screenWidth < 320) {
				// Overrides the global scale on screens narrower than 320, so an 18 point font
				// becomes 15.
				fontScale = 1.2M;
			}

			MonthLabel = Globals.GetLocalizedString ("xform_monthLabel");
			YearLabel = Globals.GetLocalizedString ("xform_yearLabel");

			Thickness topMargin = new Thickness (0, 20, 0, 0);
			Label feesheader = new Label {
				Text = "\uF096",
				HeightRequest = 60,
				WidthRequest = screenWidth,
				TextColor = syvilinGreen,
				HorizontalTextAlignment = TextAlignment.Center,
				FontFamily = Device.OnPlatform<string> ("Syvilin",
					"Syvilin.otf#Syvilin",
					"Syvilin.otf#Syvilin"),
				FontSize = GetFontSize(50),
				HorizontalOptions = LayoutOptions.Start,
				Margin = topMargin
			};
			Label subheader = new Label {
				Text = Globals.GetLocalizedString ("xform_live_tutoring"),
				TextColor = Color.Black,
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.Start,
				HeightRequest = 37,
				WidthRequest = screenWidth,
				FontSize = isAndroid ? GetFontSize (28) : GetFontSize (35)
			};
			Label topDivider = new Label {
				BackgroundColor = syvilinBlue,
				WidthRequest = screenWidth,
				HeightRequest = 1,
				VerticalOptions = LayoutOptions.Start
			};
			Label bottomDivider = new Label {
				BackgroundColor = syvilinBlue,
				WidthRequest = screenWidth,
				HeightRequest = 1,
				VerticalOptions = LayoutOptions.End
			};
			var formattedString = new FormattedString ();
			string blurb = Globals.GetLocalizedString ("xform_tutor_blurb");
			string bold = Globals.GetLocalizedString ("xform_tutor_blurb_bolded");
			const char openBracket = '{';
			const char closeBracket = '}';
			// The localized blurb must contain '{' before '}': the text before '{' and after '}'
			// is kept, and the bolded string takes the place of whatever lies between them.
			Span blurb1 = BodyText (blurb.Substring (0, blurb.IndexOf (openBracket)));
			Span blurband1 = BodyText (" " + bold + " ", true);
			Span blurb2 = BodyText (blurb.Substring (blurb.IndexOf (closeBracket) + 1));

			formattedString.Spans.Add (blurb1);
			formattedString.Spans.Add (blurband1);
			formattedString.Spans.Add (blurb2);

			Label textBox = new Label {
				WidthRequest = labelWidth,
				HeightRequest = 110,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				FormattedText = formattedString
			};

			StackLayout feeLayout = new StackLayout {
				BackgroundColor = lightBlue,
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.Center,
				WidthRequest = screenWidth,
				HeightRequest = 124,
				Margin = new Thickness (0, 15),
				Children = { 
					topDivider,
					textBox, 
					bottomDivider
				}
			};
				
			FormsWebView webView = new FormsWebView () {
				WidthRequest = labelWidth,
				HeightRequest = labelWidth * 0.5625,
				Margin = new Thickness (0, 15),
				Source = GetWebUrl () + "/AppsVideo"
			};
			Button commitButton = new Button {
				Text = Globals.GetLocalizedString ("xform_add_live_tutoring"),
				AutomationId = "AddGradeInsurance",
				BackgroundColor = syvilinGreen,
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.Center, 
				WidthRequest = buttonWidth,
				HeightRequest = 45,
				BorderRadius = 23,
				FontSize = GetFontSize (18),
				Margin = new Thickness (0, 15, 0, 0)
			};
			commitButton.Clicked += AddTutoringButton_Clicked;
			AdditionalPrice = new Label {
				TextColor = syvilinGreen,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				WidthRequest = labelWidth,
				HeightRequest = 20,
				Text = "+ XX/{MonthLabel}"
			};
			Button cancelButton = new Button {
				Text = Globals.GetLocalizedString ("xform_no_thanks"),
				AutomationId = "NoThanks",
				BackgroundColor = Color.White,
				TextColor = syvilinGreen,
				HorizontalOptions = LayoutOptions.Center, 
				WidthRequest = buttonWidth,
				HeightRequest = 45,
				BorderRadius = 23,
				BorderColor = syvilinGreen,
				BorderWidth = 1,
				FontSize = GetFontSize (18),
				Margin = new Thickness (0, 20, 0, 15)
			};
			cancelButton.Clicked += NoThanksButton_Clicked;

			RefundNote = new Label {
				TextColor = darkerGrey,
				HorizontalOptions = LayoutOptions.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				WidthRequest = labelWidth,
				HeightRequest = 200,
				Text = Globals.GetLocalizedString ("xform_tutor_refund_note")
			};

			// On iPad the stack gets 50 units of top padding, and elsewhere it gets none.
			var space = isIpad ? 50 : 0;
			StackLayout stackLayout = new StackLayout {
				AutomationId = "MainLayout",
				BackgroundColor = Color.White,
				HorizontalOptions = isAndroid ? LayoutOptions.Start : LayoutOptions.Center,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Padding = new Thickness (0, space, 0, 0),
				Children = {
					feesheader,
					subheader,
					feeLayout,
					webView,
					commitButton,
					AdditionalPrice,
					cancelButton,
					RefundNote
				}
			};
			var scroll = new ScrollView { Content = stackLayout, Orientation = ScrollOrientation.Vertical };

			Content = scroll;			
			if (isAndroid) {
				// On Android the content stack is given a minimum height of 1500.
				stackLayout.MinimumHeightRequest = 1500;
			}
		}
		/// <summary>
		/// Sends the commit button's click on to AddTutorHandler with the same sender and
		/// arguments.
		/// </summary>
		private void AddTutoringButton_Clicked(object sender, EventArgs e)
		{
			AddTutorHandler (sender, e);
		}

		private void NoThanksButton_Clicked(object sender, EventArgs e)
		{
			NoThanksHandler (sender, e);
		}
		/// <summary>
		/// Needs AdditionalTutoringPrice and NewTutoringPrice set beforehand, because both start as
		/// empty strings. The interval word is taken from the user's stored subscription type:
		/// monthly gives MonthLabel, and anything else gives YearLabel.
		/// </summary>
		public void SetPrices() {
			var isMonthly = userstate.MWSubscriptionType == SubscriptionTypes.Monthly;
			var interval = isMonthly ? MonthLabel : YearLabel;
			// The label changes are queued to the UI thread, so this method can be called from any
			// thread.
			Device.BeginInvokeOnMainThread (() => {
				AdditionalPrice.Text = "+" + AdditionalTutoringPrice + "/" + interval;
				// Replace only finds the placeholder once: after the first call the token is gone,
				// so later calls leave the refund note unchanged.
				RefundNote.Text = RefundNote.Text.Replace("{NEW_PRICE}", NewTutoringPrice);
			});
		}

		/// <summary>
		/// Divides by fontScale and rounds to the nearest integer, so 50 at a scale of 1.2 gives
		/// 41.67 and becomes 42.
		/// </summary>
		public int GetFontSize(int nonScaledSize) {
			return Convert.ToInt32 (nonScaledSize / fontScale);
		}

		/// <summary>
		/// Builds a grey body-text span at a scaled size of 16, made bold only when asked.
		/// </summary>
		private Span BodyText(string text,bool bold = false) {
			return new Span {
				ForegroundColor = darkGrey,
				FontAttributes = bold ? FontAttributes.Bold : FontAttributes.None,
				FontSize = GetFontSize (16),
				Text = text
			};
		}

		/// <summary>
		/// Maps the configured API host to a web base address. Local builds it from the dev IP and
		/// viewport port, and any host not listed falls through to the live address.
		/// </summary>
		private string GetWebUrl() {
			switch (API.Host) {
			case HostType.Local:
				return API.DevIp + ":" + API.ViewportPort;
			case HostType.Test3:
				return ApiClient.HostTest.Default.Web;
			case HostType.QATest1:
				return ApiClient.HostTest.QA1.Web;
			case HostType.QATest2:
				return ApiClient.HostTest.QA2.Web;
			case HostType.QATest3:
				return ApiClient.HostTest.QA3.Web;
			case HostType.QATest4:
				return ApiClient.HostTest.QA4.Web;
			case HostType.QATest5:
				return ApiClient.HostTest.QA5.Web;
			case HostType.QATest6:
				return ApiClient.HostTest.QA6.Web;
			default:
			case HostType.Live:
				return ApiClient.HostLive.Web;
			}
		}
	}
}
