/*
 * Builds a scrollable upgrade screen in code: a logo, a tagline, four benefit lines, and then
 * either monthly and annual plan choices or, for a subscribed user, two plan labels. Below these
 * come a main action button, an optional watch-ad row, renewal terms, and privacy and terms links.
 * The constructor reads local user state and a font scale first, because every size passes through
 * GetFontSize. Prices arrive later: a caller fills the localized price strings and calls
 * SetPrices, which updates the labels on the main thread and then calls SetTerms. Every plan
 * change from a radio or a price label goes through switchPlan, which keeps monthSelected and both
 * radios in step and rewrites the terms. The form starts no purchase itself; the action button and
 * the ad tap raise upgradeHandler and adViewHandler for the host.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalleTo
{
    /// <summary>
    /// Every control is created in the constructor, and most are public fields so the host page can
    /// reach them after construction.
    /// </summary>
    public class UpgradeForm : ContentView
    {
        Color darkGrey = Color.FromHex("757575");
        Color syvilinBlue = Color.FromHex("738dc3");
        Color syvilinGreen = Color.FromHex("008000");
        Color lightGrey = Color.FromHex("EEEEEE");
        Color lightBlue = Color.FromHex("EAEFF6");
        Color moarLightGrey = Color.FromHex("F5F5F5");
        Color white = Color.FromHex("FFFFFF");

        public decimal MonthlyPrice = 0;
        public decimal MonthlyTutorPrice = 0;
        public decimal AnnualPrice = 0;
        public decimal AnnualMonthlyPrice = 0;
        public decimal AnnualTutorPrice = 0;
        public decimal AnnualMonthlyTutorPrice = 0;
        /// <summary>
        /// These localized strings are shown as given, with "/" and a period label appended; set
        /// them before SetPrices, otherwise an empty string leaves only "/" and the label on
        /// screen.
        /// </summary>
        public string MonthlyLocalizedPrice = "";
        public string AnnualLocalizedPrice = "";
        public string MonthlyTutorLocalizedPrice = "";
        public string AnnualTutorLocalizedPrice = "";
        public string AnnualByMonthLocalizedPrice = "";

        /// <summary>
        /// Starts true to match monthlyRadio, which is built checked; SetTerms reads it to choose
        /// which renewal price the terms quote.
        /// </summary>
        public bool monthSelected = true;

        public Label premium;
        public Label steps;
        public Label line3;
        public Label line4;
        public Label line1;

        public Label monthlyPrice;
        public Label annualPrice;
        public Label annualSavings;
        public Label TutorBarLine2;
        /// <summary>
        /// Period labels loaded in the constructor and appended after "/" to every displayed price
        /// and to the renewal price in the terms.
        /// </summary>
        public string MonthLabel { get; set; }
        public string YearLabel { get; set; }

        public RadioButton monthlyRadio;
        public RadioButton annualRadio;
        public Checkbox tutorCheckbox;
        public Button go;
        public Button viewAd;
        public Label upgradeCurrentPlan;
        public Label upgradeNewPlan;

        public Label legalTerms;
        public Button PrivacyButton;
        public Button TermsButton;

        public ScrollView scroller;

        public bool tutorSelected = false;
        public bool isUpgradeFromSBS = false;

        /// <summary>
        /// Divisor for every font size through GetFontSize; 1 leaves sizes unchanged and larger
        /// values shrink the text.
        /// </summary>
        public  decimal fontScale = 1;

        private bool AdAllowed = false;

        private UserStateDTO userstate;

        /// <summary>
        /// Builds a locale path from the first two characters of the culture: "en" gets no prefix,
        /// and any other code becomes a folder, so a culture such as fr-FR opens fr/privacy.
        /// </summary>
        void PrivacyButton_Clicked(object sender, EventArgs e)
        {
        	string localeFull = Globals.GetCulture();
        	string localeCode = localeFull.Substring(0,2);
        	string localePath = localeCode == "en" ? string.Empty : localeCode + "/";
            Globals.Navigate("https://solver.example/" + localePath + "privacy");
        }

        /// <summary>
        /// Same locale rule as PrivacyButton_Clicked, opening the terms page instead.
        /// </summary>
        void TermsButton_Clicked(object sender, EventArgs e)
        {
        	string localeFull = Globals.GetCulture();
        	string localeCode = localeFull.Substring(0,2);
        	string localePath = localeCode == "en" ? string.Empty : localeCode + "/";
            Globals.Navigate("https://solver.example/" + localePath + "terms");
        }


        /// <summary>
        /// upgradeHandler is raised by the main button, and adViewHandler by a tap on the ad row or
        /// by ViewAdButton_Clicked.
        /// </summary>
        public event EventHandler showAnywhereMessageHandler;
        public event EventHandler upgradeHandler;
        public event EventHandler learnMoreHandler;
        public event EventHandler tutorChangeHandler;
        public event EventHandler adViewHandler;

        /// <summary>
        /// screenWidth sizes the full-width controls and, below 320, forces a smaller font scale;
        /// isAndroid switches title size, image path, corner radius and alignment; adAllowed adds
        /// the ad option.
        /// </summary>
        public UpgradeForm (bool isAndroid = false,  int screenWidth = 350, int screenHeight = 400, bool isIPhoneX = false, bool adAllowed = false)
        {

            // For a subscribed user the plan radios are left out, two plan-description labels are
            // added instead, and the main button shows upgrade wording.
            userstate = UserStateDTO.getLocal();
            isUpgradeFromSBS = userstate.isSubscribed; // if they are existing SBS customers, then we will go straight to upgrading their subscription
            if (isUpgradeFromSBS)
            {
                tutorSelected = true;
            }
            AdAllowed = adAllowed;
            // fontScale has to be final before any control is built, because each GetFontSize call
            // below divides by it. On screens narrower than 320 the scale is fixed at 1.2,
            // replacing the platform value: GetFontSize(14) gives 14 / 1.2 = 11.67, rounded to 12.
            fontScale = Globals.GetFontScale();
            if(screenWidth < 320)
            {
                fontScale = Convert.ToDecimal(1.2);
            }
            MonthLabel = Globals.GetLocalizedString("xform_monthLabel");
            YearLabel = Globals.GetLocalizedString("xform_yearLabel");

            // Android gets the smaller title, 28 instead of 35 before scaling.
            premium = new Label { Text = Globals.GetLocalizedString("xform_premium"),TextColor = Color.Black, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Start, HeightRequest = 37, WidthRequest = screenWidth, FontSize = isAndroid ? GetFontSize(28) : GetFontSize(35)} ;
            // The logo file is referenced by its bare name on Android and under Assets/images
            // elsewhere.
            var bannerLogo = new Image(){ Aspect = Aspect.AspectFit, Source = ImageSource.FromFile(isAndroid ? "syvilin_plus.png" : "Assets/images/syvilin_plus.png"),  HeightRequest=48 , WidthRequest=screenWidth, Margin = new Thickness(0, 36, 0, 15)};

            steps = new Label { Text = Globals.GetLocalizedString("xform_problems_solved").ToUpper(), TextColor = syvilinGreen, HorizontalTextAlignment = TextAlignment.Center,VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, HeightRequest=24, WidthRequest = screenWidth, Margin= new Thickness(0,0,0,15),FontSize = GetFontSize(16),FontAttributes = FontAttributes.Italic, BackgroundColor = moarLightGrey}; // set the width to override the default which includes space around the text.


            // Each benefit line is two spans, a green glyph from the Syvilin font and then the
            // localized text, so the mark and the text can use different colors and fonts in one
            // label. Device.OnPlatform picks the font name per platform: plain for the first
            // value, prefixed with the font file name for the others.
            var check1 = new FormattedString();
            check1.Spans.Add(new Span { Text = "\uF154 ", ForegroundColor = syvilinGreen, FontSize = GetFontSize(14), FontFamily = Device.OnPlatform("Syvilin", "Syvilin.otf#Syvilin", "Syvilin.otf#Syvilin") });
            check1.Spans.Add(new Span { Text = " " + Globals.GetLocalizedString("xform_line1") + " ", ForegroundColor = Color.Black, FontSize = GetFontSize(14) });
            line1 = new Label {TextColor = Color.Black, HorizontalOptions = LayoutOptions.Start, HeightRequest = 20, WidthRequest = screenWidth};
            line1.FormattedText = check1;
            
            var check2 = new FormattedString();
            check2.Spans.Add(new Span { Text = "\uF154 ", ForegroundColor = syvilinGreen, FontSize = GetFontSize(14),  FontFamily = Device.OnPlatform("Syvilin", "Syvilin.otf#Syvilin", "Syvilin.otf#Syvilin")});
            check2.Spans.Add(new Span { Text = " " + Globals.GetLocalizedString("xform_line2"), ForegroundColor = Color.Black, FontSize = GetFontSize(14) });
            var line2 = new Label {TextColor = Color.Black, HorizontalOptions = LayoutOptions.Start, HeightRequest = 20, WidthRequest = screenWidth};
            line2.FormattedText = check2;

            var check3 = new FormattedString();
            check3.Spans.Add(new Span { Text = "\uF154 ", ForegroundColor = syvilinGreen, FontSize = GetFontSize(14),  FontFamily = Device.OnPlatform("Syvilin", "Syvilin.otf#Syvilin", "Syvilin.otf#Syvilin")});
            check3.Spans.Add(new Span { Text = " " + Globals.GetLocalizedString("xform_line3"), ForegroundColor = Color.Black, FontSize = GetFontSize(14) });
            line3 = new Label {TextColor = Color.Black, HorizontalOptions = LayoutOptions.Start, HeightRequest = 20, WidthRequest = screenWidth};
            line3.FormattedText = check3;

            var check4 = new FormattedString();
            check4.Spans.Add(new Span { Text = "\uF154 ", ForegroundColor = syvilinGreen, FontSize = GetFontSize(14), FontFamily = Device.OnPlatform("Syvilin", "Syvilin.otf#Syvilin", "Syvilin.otf#Syvilin") });
            check4.Spans.Add(new Span { Text = " " + Globals.GetLocalizedString("xform_line4"), ForegroundColor = Color.Black, FontSize = GetFontSize(14) });
            line4 = new Label {TextColor = Color.Black, HorizontalOptions = LayoutOptions.Start, HeightRequest = 20, WidthRequest = screenWidth, Margin=new Thickness(0, 0, 0, 25)};
            line4.FormattedText = check4;

            // Benefit rows appear in the order line3, line1, line2, line4, not by their numbers. A
            // German culture widens the box from 200 to 250.
            StackLayout stackBenefits = new StackLayout {
                BackgroundColor = Color.White,
                Padding = 10,
                Spacing = 5,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = Globals.GetCulture().ToLower().Substring(0,2) == "de" ? 250 : 200, HeightRequest = 110,
                Children = {
                    line3,
                    line1,
                    line2,
                    line4,
                }
            };
            
     
            // payment options
            monthlyRadio = new RadioButton(true){HeightRequest = 35, WidthRequest = 35, FontSize = GetFontSize(30), TextColor = Color.White};
            // Shows a placeholder price until SetPrices replaces it. Tapping the label, like
            // clicking the radio, goes through switchPlan so the radio and the flag stay in sync.
            monthlyPrice = new Label { TextColor=Color.Black, HeightRequest = 20, WidthRequest = 125, Text = "--.--/" + MonthLabel, FontSize = GetFontSize(14), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center };
            monthlyPrice.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { switchPlan(true); }) });
            monthlyRadio.Clicked += (object sender, EventArgs e) => { switchPlan(true); };

            // Two rows of 20 place the annual price directly above its per-month savings line.
            Grid annualStackLayout = new Grid() // allows us to stack labels which Stacklayout doesn't allow
            {
                HorizontalOptions = LayoutOptions.Center,
                ColumnSpacing = 0,
                WidthRequest = 225,
                RowSpacing = 0,
                HeightRequest=35,
                ColumnDefinitions = {
                    new ColumnDefinition { Width = (GridLength)225 }
                },
                RowDefinitions = {
                    new RowDefinition { Height = 20 },
                    new RowDefinition { Height = 20 }
                },
                Margin=new Thickness(0,8,0,0)
            };
            // annualRadio starts unchecked, matching the initial monthSelected value of true.
            annualRadio = new RadioButton(false){HeightRequest = 35, WidthRequest = 35, FontSize = GetFontSize(30), TextColor = Color.White, Margin = new Thickness(0, 0, 0, 13)};
            annualPrice = new Label { TextColor = Color.Black, HeightRequest = 20, WidthRequest = 225, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontSize = GetFontSize(14) };
            annualSavings = new Label { TextColor = Color.Gray, HeightRequest = 20, WidthRequest = 225, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontSize = GetFontSize(13) };
            annualStackLayout.Children.Add(annualPrice, 0, 0);
            annualStackLayout.Children.Add(annualSavings, 0, 1);
            annualPrice.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { switchPlan(false); }) }); // changes both the radio and price flag if they click the radio or the price
            annualSavings.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { switchPlan(false); }) }); // changes both the radio and price flag if they click the radio or the price
            annualRadio.Clicked += (object sender, EventArgs e) => { switchPlan(false); }; // changes both the radio and price flag if they click the radio or the price

            // The annual placeholder is set as formatted text; SetPrices later assigns plain Text
            // to the same label.
            var formattedText = new FormattedString();
            formattedText.Spans.Add(new Span { ForegroundColor = Color.Black, FontSize = GetFontSize(14), Text = "--.--/"+YearLabel });
            annualPrice.FormattedText = formattedText;


            StackLayout monthlyPaymentOptionStackLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 200,
                Padding = 5,
                Children =
                {
                    monthlyRadio,
                    monthlyPrice,
                }
            };

            StackLayout annualPaymentOptionStackLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 200,
                Padding = 5,
                Children =
                {
                    annualRadio,
                    annualStackLayout,
                }
            };




            // The wording depends on subscription state. SetTerms copies this text into the legal
            // terms each time it runs, so the terms quote the button's current label.
            go = new Button { Text = isUpgradeFromSBS ? Globals.GetLocalizedString("xform_upgrade_plan") : Globals.GetLocalizedString("xform_go"), AutomationId="AnnualButton", BackgroundColor = syvilinGreen, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center, HeightRequest = 45, BorderRadius = 20, WidthRequest = 300, FontSize = GetFontSize(18), Margin = new Thickness(0,30,0,0) };

            go.Clicked += UpgradeButton_Clicked;

            // Starts empty; SetTerms fills it once prices or the selected plan are set.
            legalTerms = new Label {TextColor = Color.Gray, FontSize = GetFontSize(10), Text = "", LineBreakMode = LineBreakMode.WordWrap, HeightRequest = 115, WidthRequest = 300, HorizontalOptions = new LayoutOptions() { Alignment = LayoutAlignment.Center }, HorizontalTextAlignment = TextAlignment.Center, IsVisible = true, Margin = new Thickness(0, 30, 0, 0) };

            // The three columns, 73.5 + 3 + 73.5 = 150, match the grid's width request: privacy
            // link, a "|" separator, then terms link.
            var links = new Grid() // allows us to stack labels which Stacklayout doesn't allow
            {
                HorizontalOptions = LayoutOptions.Center,
                ColumnSpacing = 0,
                WidthRequest = 150,
                RowSpacing = 0,
                HeightRequest=50,
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(73.5)},
                    new ColumnDefinition { Width = new GridLength(3) },
                    new ColumnDefinition { Width = new GridLength(73.5) }


                },
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(35)}
                },
                Margin=new Thickness(0,0,0,120)
            };

            // add clickable link to Terms and Conditions
        	string termsText = Globals.GetLocalizedString("xform_legal_terms_text");
            TermsButton = new Button { Text = termsText, AutomationId="TermsButton", TextColor=syvilinBlue, HorizontalOptions=LayoutOptions.Center, VerticalOptions=LayoutOptions.StartAndExpand, HeightRequest = 35, WidthRequest = 73.5, FontSize = GetFontSize(10), Margin=new Thickness(1,0,0,0), BackgroundColor = Color.Transparent};
            TermsButton.Clicked += TermsButton_Clicked;

            Label privacyBreak = new Label {TextColor = Color.Gray, FontSize = GetFontSize(12), Text = "|", HeightRequest = 35, WidthRequest = 3, Margin=new Thickness(0, 10, 0, 0), HorizontalOptions= LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, HorizontalTextAlignment = TextAlignment.Center, IsVisible = true };


            // add clickable link to Privacy Policy
			string privacyText = Globals.GetLocalizedString("xform_legal_privacy_text");
            PrivacyButton = new Button { Text = privacyText, AutomationId="PrivacyButton", TextColor=syvilinBlue, HorizontalOptions=LayoutOptions.Center, VerticalOptions=LayoutOptions.StartAndExpand, HeightRequest = 35, WidthRequest = 73.5, FontSize = GetFontSize(10), BackgroundColor = Color.Transparent };
            PrivacyButton.Clicked += PrivacyButton_Clicked;

            links.Children.Add(PrivacyButton, 0, 0);
            links.Children.Add(privacyBreak, 1, 0);
            links.Children.Add(TermsButton, 2, 0);



            // Children are appended in display order, so the order of the Add calls below decides
            // the vertical layout: logo, tagline, benefits, plan choice or plan labels, button,
            // optional ad option, terms and links.
            StackLayout stackUpgrade = new StackLayout
            {
                AutomationId = "MainLayout",
                BackgroundColor = Color.White,
                HorizontalOptions = isAndroid ? LayoutOptions.Start : LayoutOptions.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 5,
                Children =
                {
                    bannerLogo,
                    steps,
                    stackBenefits
                }
            };

            if (!isUpgradeFromSBS)
            {
                stackUpgrade.Children.Add(monthlyPaymentOptionStackLayout);
                stackUpgrade.Children.Add(annualPaymentOptionStackLayout);
            }

            // These labels are created only in upgrade mode; for other users both fields stay
            // null.
            if (isUpgradeFromSBS)
            {
                upgradeCurrentPlan = new Label { TextColor = Color.Black, HorizontalOptions = LayoutOptions.Center, FontSize = GetFontSize(14) };
                upgradeNewPlan = new Label { TextColor = Color.Black, HorizontalOptions = LayoutOptions.Center, FontSize = GetFontSize(14) };
                stackUpgrade.Children.Add(upgradeCurrentPlan);
                stackUpgrade.Children.Add(upgradeNewPlan);
            }


            stackUpgrade.Children.Add(go);

            // The ad option sits below the main button, separated by a localized "or" label.
            if (AdAllowed)
            {
                Label ORlabel = new Label { Text = Globals.GetLocalizedString("xform_or"),  HeightRequest = 30,  WidthRequest = screenWidth, TextColor = darkGrey, FontSize = GetFontSize(18), FontAttributes = FontAttributes.Italic, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(0, 10, 0, 10) };

                string localeFull = Globals.GetCulture();
                string localeCode = localeFull.ToLower().Substring(0, 2);
                int localeAdjustedFontSize = 18;
                float localeAdjustedMargin = 0;

                // Language sets the ad row's text size and the play icon's left margin: en gets 18
                // and 70, es gets 18 and 55, and any other language gets 15 and 8, all before
                // scaling.
                switch (localeCode)
                {
                    case "en":
                        localeAdjustedFontSize = 18;
                        localeAdjustedMargin = 70;
                        break;
                    case "es":
                        localeAdjustedFontSize = 18;
                        localeAdjustedMargin = 55;
                        break;
                    default:
                        localeAdjustedFontSize = 15;
                        localeAdjustedMargin = 8;
                        break;
                }

                string viewAdsLabel = Globals.GetLocalizedString("xform_view_ads");


                Label playIcon = new Label { Text = "\uF210", HeightRequest = 45, WidthRequest = 30, TextColor = white, FontFamily = Device.OnPlatform("Syvilin", "Syvilin.otf#Syvilin", "Syvilin.otf#Syvilin"), FontSize = GetFontSize(27), HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(localeAdjustedMargin, 0, 0, 0) };
                Label adView = new Label { Text = viewAdsLabel, HeightRequest = 35, WidthRequest = 300, TextColor = white, HorizontalTextAlignment = TextAlignment.Start, FontSize = GetFontSize(localeAdjustedFontSize), HorizontalOptions = LayoutOptions.Start, VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(0, 0, 0, 0) };



                Frame viewAdFrame = new Frame { BackgroundColor = syvilinBlue, CornerRadius = isAndroid ? 8 : 20, IsClippedToBounds = true, HorizontalOptions = LayoutOptions.Center, HeightRequest = 35, WidthRequest = 300, Padding = new Thickness(1, 5, 1, 5) };
                StackLayout viewAdStackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    Children =
                    {
                        playIcon,
                        adView
                    },
                };

                // The whole row, icon and text, is the tap target. The delegate is invoked
                // directly with a new Button as sender, so a subscriber must be attached before
                // the row is tapped.
                viewAdStackLayout.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { adViewHandler(new Button(), new EventArgs()); }) });
                stackUpgrade.Children.Add(ORlabel);
                viewAdFrame.Content = viewAdStackLayout;

                stackUpgrade.Children.Add(viewAdFrame);



            }

            stackUpgrade.Children.Add(legalTerms); // places the details of renewal payment under the continue button
            stackUpgrade.Children.Add(links); // places the Privacy policy things below

            // The stack is wrapped in a vertical ScrollView so the full form can be scrolled when
            // it is taller than the view.
            scroller = new ScrollView{Content= stackUpgrade, Orientation = ScrollOrientation.Vertical};

            // Only Android sets a minimum height of 1800 on the content stack.
            if (isAndroid)
            {
                stackUpgrade.MinimumHeightRequest = 1800;
            }
            Content = scroller;

        }

        /// <summary>
        /// Call after filling the localized price fields. The label updates are posted to the main
        /// thread, so this can be called from a background thread, but the labels change after
        /// SetPrices returns, not before.
        /// </summary>
        public void SetPrices(bool isAndroid)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {

                monthlyPrice.Text = MonthlyLocalizedPrice + "/" + MonthLabel;
                string breakdown =  Globals.GetLocalizedString("xform_monthly_breakdown");
                annualPrice.Text = AnnualLocalizedPrice + "/" + YearLabel;
                // The breakdown template's {PRICE} becomes the per-month annual price plus
                // MonthLabel; for example, "2.50" and "mo" give "2.50/mo".
                annualSavings.Text = breakdown.Replace("{PRICE}", AnnualByMonthLocalizedPrice + "/" + MonthLabel);
                SetTerms();
            });
        }

        /// <summary>
        /// Reads go.Text, monthSelected and the localized prices, so it has to run after the
        /// constructor and shows real prices only once those fields are set. switchPlan and
        /// SetPrices both call it.
        /// </summary>
        public void SetTerms()
        {
            var termsText = Globals.GetLocalizedString("xform_legal_terms");
            // Placeholders use double braces here, while the breakdown template in SetPrices uses
            // single braces.
            termsText = termsText.Replace("{{BUTTON_TEXT}}", go.Text);

            // inject pricing
            if (monthSelected)
            {
                termsText = termsText.Replace("{{RENEWAL_PRICE}}", MonthlyLocalizedPrice + "/" + MonthLabel);
            }
            else
            {
                termsText = termsText.Replace("{{RENEWAL_PRICE}}", AnnualLocalizedPrice + "/" + YearLabel);
            }

            legalTerms.Text = termsText;
        }

        /// <summary>
        /// Divides by fontScale and rounds to the nearest integer, with halves going to the even
        /// value. With fontScale 1.2, 35 gives 29.17, which becomes 29, and 30 gives exactly 25.
        /// </summary>
        public int GetFontSize(int nonScaledSize)
        {
           return Convert.ToInt32(nonScaledSize / fontScale);
        }

        /// <summary>
        /// Single path for every plan change from the radios or the price labels. It sets the flag
        /// and both radios explicitly so exactly one radio is checked, then refreshes the renewal
        /// price in the terms.
        /// </summary>
        void switchPlan(bool monthly)
        {
            monthSelected = monthly;
            monthlyRadio.isChecked = monthly;
            annualRadio.isChecked = !monthly;
            SetTerms();
        }
        /// <summary>
        /// Passes the click, with its original sender and arguments, to upgradeHandler; the form
        /// itself starts no purchase.
        /// </summary>
        void UpgradeButton_Clicked(object sender, EventArgs e)
        {
            upgradeHandler(sender, e);
        }

        /// <summary>
        /// Forwards to adViewHandler with the original sender, whereas a tap on the ad row passes a
        /// new Button.
        /// </summary>
        void ViewAdButton_Clicked(object sender, EventArgs e)
        {
            adViewHandler(sender, e);
        }

    }
}
