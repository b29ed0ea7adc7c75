/*
 * Builds a one-page carousel that shows a premium upgrade offer: a header, four bullet rows, a
 * monthly/yearly price toggle and a Go Premium button, nested as page, outer stack, framed card
 * and inner stack. The constructor reads the global font scale first, because every font size
 * passes through GetFontSize, which divides by that scale. The month and year buttons share the
 * monthSelected flag: each click handler restyles both buttons and sets the flag, so holders of
 * the form read the choice from it. Tapping Go Premium forwards the click to upgradeHandler
 * subscribers.
 */
using System;
using Xamarin.Forms;

namespace ZalleTo
{
	public class UpgradeCarouselForm : CarouselPage
	{
		public event EventHandler upgradeHandler;
		/// <summary>
		/// Raises upgradeHandler with the Go Premium button as sender. The event is invoked
		/// directly, so a subscriber has to be attached before that button can be tapped.
		/// </summary>
		private void UpgradeButton_Clicked(object sender, EventArgs e)
		{
			upgradeHandler(sender, e);
		}

		public Button month;
		public Button year;
		public Button save;
		/// <summary>
		/// Starts true to match the month button's initial filled styling. The two click handlers
		/// keep this flag and the button colours in step.
		/// </summary>
		public bool monthSelected = true;
		public decimal fontScale = 1;
		public UpgradeCarouselForm (bool isAndroid = false, int screenWidth = 350, int screenHeight = 400)
		{
			// This must come before any GetFontSize call below. Until it runs, fontScale still
			// holds its default of 1.
			fontScale = Globals.GetFontScale ();

			Color lightGrey = Color.FromHex ("999999");
			var syvilinBlue = Color.FromHex ("738dc3");
			var upgradeGreen = Color.FromHex ("008000");
			var backgroundColor = Color.FromHex ("EEEEEE");

			var noMargin = new Thickness(0,0,0,0);
			var cardHeight = 450;

			var upgradeIcon = new Label {
				Text = "\uF096",
				HeightRequest = 75,
				WidthRequest = screenWidth,
				TextColor = upgradeGreen,
				HorizontalTextAlignment = TextAlignment.Center,
				FontFamily = Device.OnPlatform<string> ("Syvilin", "Syvilin.otf#Syvilin", "Syvilin.otf#Syvilin"),
				FontSize = GetFontSize(55),
				HorizontalOptions = LayoutOptions.Start,
				Margin = noMargin
			};

			var upgradeText = new Label {
				Text = "Syvilin Premium",
				TextColor = Color.Black,
				HorizontalOptions = LayoutOptions.Start,
				HeightRequest = 22,
				WidthRequest = screenWidth - 50,
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = GetFontSize(18)
			};
			var upgradeTexttwo = new Label {
				Text = "Step-by-step work + explanations",
				TextColor = Color.Black,
				HorizontalOptions = LayoutOptions.Center,
				HeightRequest = 20,
				WidthRequest = screenWidth-50,
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(0, 0, 0, 15),
				FontSize = GetFontSize(12)
			};
			var bullet1 = new Label { 
				TextColor = Color.Black,
				HorizontalOptions = LayoutOptions.Start,
				HeightRequest = 20,
				WidthRequest = screenWidth-50
			};
			var formattedText = new FormattedString();
			// Each bullet row is a FormattedString with two spans: a glyph in the Syvilin icon
			// font, coloured green, and black text at the same scaled size. Device.OnPlatform
			// takes the iOS, Android and Windows Phone values in that order, so iOS gets the
			// family name and the others get the file#family form.
			formattedText.Spans.Add(new Span { Text = "\uF154 ", ForegroundColor = upgradeGreen, FontSize = GetFontSize(14), FontFamily = Device.OnPlatform<string> ("Syvilin", "Syvilin.otf#Syvilin", "Syvilin.otf#Syvilin")});
			formattedText.Spans.Add(new Span { Text = " Answers", ForegroundColor = Color.Black,FontSize = GetFontSize(14) });
			bullet1.FormattedText = formattedText;
			var bullet2 = new Label { 
				TextColor = Color.Black,
				HorizontalOptions = LayoutOptions.Start,
				HeightRequest = 20,
				WidthRequest = screenWidth-50
			};
			var formattedtextbullet2= new FormattedString();
			formattedtextbullet2.Spans.Add(new Span { Text = "\uF154 ", ForegroundColor = upgradeGreen, FontSize = GetFontSize(14), FontFamily = Device.OnPlatform<string> ("Syvilin", "Syvilin.otf#Syvilin", "Syvilin.otf#Syvilin")});
			formattedtextbullet2.Spans.Add(new Span { Text = " Save problems", ForegroundColor = Color.Black,FontSize = GetFontSize(14) });
			bullet2.FormattedText = formattedtextbullet2;
			var bullet3 = new Label { 
				TextColor = Color.Black,
				HorizontalOptions = LayoutOptions.Start,
				HeightRequest = 20,
				WidthRequest = screenWidth-50
			};
			var formattedtextbullet3= new FormattedString();
			formattedtextbullet3.Spans.Add(new Span { Text = "\uF154 ", ForegroundColor = upgradeGreen, FontSize = GetFontSize(14), FontFamily = Device.OnPlatform<string> ("Syvilin", "Syvilin.otf#Syvilin", "Syvilin.otf#Syvilin")});
			formattedtextbullet3.Spans.Add(new Span { Text = " Step-by-step work", ForegroundColor = Color.Black,FontSize = GetFontSize(14) });
			bullet3.FormattedText = formattedtextbullet3;
			var bullet4 = new Label { 
				TextColor = Color.Black,
				HorizontalOptions = LayoutOptions.Start,
				HeightRequest = 20,
				WidthRequest = screenWidth-50,
				Margin = new Thickness(0,0,0,25),
			};
			var formattedtextbullet4= new FormattedString();
			formattedtextbullet4.Spans.Add(new Span { Text = "\uF154 ", ForegroundColor = upgradeGreen, FontSize = GetFontSize(14), FontFamily = Device.OnPlatform<string> ("Syvilin", "Syvilin.otf#Syvilin", "Syvilin.otf#Syvilin")});
			formattedtextbullet4.Spans.Add(new Span { Text = " Detailed explanations", ForegroundColor = Color.Black,FontSize = GetFontSize(14) });
			bullet4.FormattedText = formattedtextbullet4;

			// Card holding the four bullet rows. bullet4's bottom margin of 25 separates the list
			// from the price grid.
			var PremiumCard = new StackLayout {
				BackgroundColor = Color.White,
				Padding = 10,
				Spacing = 5,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.StartAndExpand,
				WidthRequest = 200,
				HeightRequest = 100,
				Children = {
					bullet1,
					bullet2,
					bullet3,
					bullet4,
				}
			};

			// Two 125-wide columns fill the 250 width request exactly. Row 0 holds the month and
			// year toggles, and row 1 puts the save button under the year column.
			var prices = new Grid {
				HorizontalOptions = LayoutOptions.Center,
				ColumnSpacing = 0,
				WidthRequest = 250,
				RowSpacing = 0,
				HeightRequest = 75,
				ColumnDefinitions = {
					new ColumnDefinition { Width = 125 },
					new ColumnDefinition { Width = 125 },
				},
				RowDefinitions = {
					new RowDefinition { Height = 50 },
					new RowDefinition { Height = 40 },
				}
			};

			month = new Button { WidthRequest=125, BorderColor=syvilinBlue, HorizontalOptions=LayoutOptions.FillAndExpand, BackgroundColor = syvilinBlue, TextColor=Color.White, Text = " ", HeightRequest = 75, FontSize=GetFontSize(14), BorderWidth=1};
			// By OnPlatform's argument order, only Android gets a corner radius of 1.
			month.BorderRadius = Device.OnPlatform<int> (0, 1, 0);
			month.AutomationId = "MonthlyPrice";
			// This handler refers to the year field, which is assigned a few lines later. That
			// works because clicks can only happen after the constructor has finished. Clicking
			// month fills it blue, outlines year, and records the monthly choice.
			month.Clicked+= (sender,e) => { 
				month.BackgroundColor = syvilinBlue;
				month.TextColor = Color.White;
				year.BackgroundColor = Color.White;
				year.TextColor = syvilinBlue;
				monthSelected = true;
			};
			year = new Button { WidthRequest=125, BorderColor=syvilinBlue, HorizontalOptions=LayoutOptions.FillAndExpand, BackgroundColor = Color.White, TextColor=syvilinBlue, Text = " ", HeightRequest = 75, FontSize=GetFontSize(14), BorderWidth=1 };
			year.BorderRadius = Device.OnPlatform<int> (0, 1, 0);
			year.AutomationId = "YearlyPrice";
			// Mirror of the month handler: it fills year, outlines month and clears monthSelected.
			year.Clicked+= (sender,e) => { 
				year.BackgroundColor = syvilinBlue;
				year.TextColor = Color.White;
				month.BackgroundColor = Color.White;
				month.TextColor = syvilinBlue;
				monthSelected = false;
			};
			// Unlike the toggles, save has no Clicked handler and no border, so it acts only as a
			// label under the yearly price.
			save = new Button { Text="save", WidthRequest=125, HorizontalOptions=LayoutOptions.FillAndExpand, BackgroundColor = Color.White, TextColor=upgradeGreen, HeightRequest = 5, FontSize=GetFontSize(15), BorderWidth=0, BorderRadius=0 };
			prices.Children.Add (month, 0, 0);
			prices.Children.Add (year, 1, 0);
			prices.Children.Add (save, 1, 1);


			var upgradeButton = new Button {
				Text = "Go Premium",
				AutomationId = "AnnualButton",
				BackgroundColor = upgradeGreen,
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.Center,
				HeightRequest = 45,
				BorderRadius = 20,
				WidthRequest = 200,
				FontSize = GetFontSize(18),
				Margin = new Thickness(0, 15, 0, 50)
			};
			upgradeButton.Clicked += UpgradeButton_Clicked;


			// On Android the card is start-aligned rather than centred, matching the start-aligned
			// outer stack below.
			var upgradeStack = new StackLayout {
				AutomationId = "PremiumCard",
				BackgroundColor = Color.White,
				Padding = 10,
				Spacing = 5,
				HorizontalOptions = isAndroid?LayoutOptions.Start:LayoutOptions.Center,
				VerticalOptions = LayoutOptions.StartAndExpand,
				WidthRequest = 275,
				HeightRequest = cardHeight,
				Children = {
					upgradeIcon,
					upgradeText,
					upgradeTexttwo,
					PremiumCard,
					prices,
					upgradeButton,
				}
			};

			var frame = new Frame() {
				Padding = 5,
				Content= upgradeStack,
				VerticalOptions=LayoutOptions.Center,
				HorizontalOptions=LayoutOptions.Center,
				Margin= isAndroid?  new Thickness(0, 0, 0, 0) : new Thickness(0, 80, 0, 0), // viewport contains a margin for the title bar. This adjustment accounts for that.
				HasShadow = true
			};
							
			// The outer stack is sized to the screen dimensions passed in, which default to 350 by
			// 400, and paints the grey backdrop behind the framed card.
			StackLayout wholestack = new StackLayout {
				BackgroundColor = backgroundColor,
				Padding = 10,
				Spacing = 5,
				HorizontalOptions = isAndroid?LayoutOptions.StartAndExpand:LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand,
				WidthRequest = screenWidth,
				HeightRequest = screenHeight,
				Children = {
					frame
				}
			};
			var content = new ContentView {
				HorizontalOptions=isAndroid? LayoutOptions.StartAndExpand : LayoutOptions.CenterAndExpand,
				VerticalOptions=LayoutOptions.StartAndExpand,
				Content = wholestack
			};
			// The page takes wholestack directly as its content. The carousel therefore ends up
			// with exactly one page.
			var modePage = new ContentPage { Content = wholestack};
			 
			Children.Add (modePage);
		}

		/// <summary>
		/// Divides by fontScale in decimal and rounds with Convert.ToInt32, which rounds halves to
		/// even. For example, 14 with a scale of 1.2 gives 11.67, which rounds to 12, and 15 with a
		/// scale of 2 gives 7.5, which rounds to 8. A scale of zero throws DivideByZeroException.
		/// </summary>
		public int GetFontSize(int nonScaledSize)
		{
			int scaled = System.Convert.ToInt32(nonScaledSize / fontScale);
			return scaled;
		}
	}
}
