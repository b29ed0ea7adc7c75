/*
 * Builds a white, scrollable upgrade screen entirely in code: a heading, a checkmark next to a
 * bullet list, a month/year plan toggle, a green upgrade button and a sign-in row. The constructor
 * creates each control, wires its clicks and nests them in grids inside one vertical stack that
 * becomes the view's content. Upgrade and Sign In clicks are passed on to two public events. The
 * toggle's choice is kept in monthSelected for the hosting code to read.
 */
using System;
using Xamarin.Forms;

namespace ZalleTo
{
    public class UpgradePageForm : ContentView
    {
        public Button upgradeButton;
        public Label stepByStep;
        public Label steps;
        public Label choosePlan;
        public Button save;
        public Label signInLabel;
        public Button signInButton;
        public Button month;
        public Button year;
        /// <summary>
        /// True while the month plan is chosen. The constructor sets it to true, and after that
        /// only the two toggle click handlers change it, always together with the buttons' colours.
        /// </summary>
        public bool monthSelected;

        /// <summary>
        /// Raised when Sign In is clicked. It is invoked without a null check, so a handler must be
        /// attached before the button can be pressed.
        /// </summary>
        public event EventHandler signUpHandler;
        /// <summary>
        /// Raised when Upgrade Now is clicked. Like signUpHandler, it needs a subscriber before any
        /// click.
        /// </summary>
        public event EventHandler upgradeHandler;

        /// <summary>
        /// Passes the original sender and event args straight through, so subscribers see the Sign
        /// In button as the sender.
        /// </summary>
        void SigninButton_Clicked(object sender, EventArgs e)
        {
            signUpHandler(sender, e);
        }

        void UpgradeButton_Clicked(object sender, EventArgs e)
        {
            upgradeHandler(sender, e);
        }

        /// <summary>
        /// screenWidth only affects the bullet-list label; every other size below is fixed.
        /// </summary>
        public UpgradePageForm(int screenWidth = 375)
        {
            // Starts with month selected, which matches month's initial blue fill and year's white
            // fill set below.
            monthSelected = true;

            var textColor = Color.FromHex("444444");
            var pickerBorderColor = Color.FromHex("F0F0F0");
            var syvilinBlue = Color.FromHex("738dc3");
            var upgradeColor = Color.FromHex("008000");

            stepByStep = new Label
            {
                TextColor = textColor,
                Text = "STEP-BY-STEP UPGRADE",
                FontSize = 18,
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 40, 0, 0)
            };

            var separator = new BoxView
            {
                BackgroundColor = pickerBorderColor,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 0, 0, 5)
            };

            var image = new Image
            {
                Source = "checkmark.png",
                HeightRequest = 75,
                WidthRequest = 75,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 25)
            };

            // The width is screenWidth - 95, so the default 375 gives 280. The height is 100 only
            // when Globals.isEnglish() is true and the width is at least 375; otherwise it is 130,
            // as for a width of 320, which would also give a 225 width.
            steps = new Label
            {
                TextColor = textColor,
                Text = "• Step-by-step work and explanations\r\n• Millions of problems solved Daily\r\n• 100% guaranteed, cancel anytime",
                HeightRequest = (Globals.isEnglish() && screenWidth >= 375 ? 100 : 130),
                WidthRequest = screenWidth - 95,
                FontSize = 15,
                Margin = new Thickness(0, 15, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };

            // The first column is fixed at 75 to match the checkmark's size. The Auto column then
            // takes the label's requested width.
            var grid1 = new Grid();
            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75) });
            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid1.Children.Add(image, 0, 0);
            grid1.Children.Add(steps, 1, 0);

            choosePlan = new Label
            {
                TextColor = textColor,
                Text = "CHOOSE A PLAN",
                FontSize = 18,
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 5, 0, 0)
            };

            var separator2 = new BoxView
            {
                BackgroundColor = pickerBorderColor,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 0, 0, 20)
            };

            upgradeButton = new Button
            {
                BackgroundColor = upgradeColor,
                FontSize = 18,
                TextColor = Color.White,
                Text = "Upgrade Now",
                HeightRequest = 50,
                WidthRequest = 250,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BorderRadius = 25,
                BorderColor = upgradeColor,
                Margin = new Thickness(0, 20, 0, 5)
            };
            upgradeButton.Clicked += UpgradeButton_Clicked;

            // Two 150-wide columns add up to the 300 WidthRequest, and zero spacing makes month
            // and year touch like one segmented control.
            var planSwitchGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                ColumnSpacing = 0,
                WidthRequest = 300,
                RowSpacing = 0
            };

            planSwitchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
            planSwitchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });

            month = new Button
            {
                BorderRadius = 0,
                FontSize = 17,
                WidthRequest = 150,
                BorderColor = syvilinBlue,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = syvilinBlue,
                TextColor = Color.White,
                Text = " ",
                HeightRequest = 40,
                BorderWidth = 1
            };

            // Restyles both buttons so the chosen one is filled blue with white text and the other
            // is inverted. It does not check the current state, so repeated clicks leave the same
            // result.
            month.Clicked += (object sender, EventArgs e) =>
            {
                month.BackgroundColor = syvilinBlue;
                month.TextColor = Color.White;
                year.BackgroundColor = Color.White;
                year.TextColor = syvilinBlue;
                monthSelected = true;
            };

            // Begins in the unselected style, the mirror image of month's initial colours.
            year = new Button
            {
                BorderRadius = 0,
                FontSize = 17,
                WidthRequest = 150,
                BorderColor = syvilinBlue,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                TextColor = syvilinBlue,
                Text = " ",
                HeightRequest = 40,
                BorderWidth = 1
            };

            // Mirrors the month handler: year becomes filled, month becomes outlined, and the flag
            // is cleared.
            year.Clicked += (object sender, EventArgs e) =>
            {
                year.BackgroundColor = syvilinBlue;
                year.TextColor = Color.White;
                month.BackgroundColor = Color.White;
                month.TextColor = syvilinBlue;
                monthSelected = false;
            };

            // White background with green text and a 5-unit height request; it sits in the grid's
            // second row under the year button.
            save = new Button
            {
                Text = "save",
                BorderRadius = 0,
                FontSize = 15,
                WidthRequest = 150,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                TextColor = upgradeColor,
                HeightRequest = 5,
                BorderWidth = 0
            };

            // Month and year share row 0. Save goes in row 1, column 1, leaving column 0 of that
            // row empty.
            planSwitchGrid.Children.Add(month, 0, 0);
            planSwitchGrid.Children.Add(year, 1, 0);
            planSwitchGrid.Children.Add(save, 1, 1);

            signInLabel = new Label
            {
                BackgroundColor = Color.White,
                Text = "Already Upgraded?",
                TextColor = textColor,
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.End,
                HeightRequest = 20,
                Margin = new Thickness(0, 20, 0, 0)
            };

            signInButton = new Button
            {
                BackgroundColor = Color.White,
                TextColor = syvilinBlue,
                FontSize = 16,
                HeightRequest = 20,
                Text = "Sign In",
                WidthRequest = 60,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 20, 0, 0)
            };
            signInButton.Clicked += SigninButton_Clicked;

            // The columns are 150 and 100, which add up to the 250 WidthRequest. The label is
            // right-aligned in its column so its text runs up to the button in the next one.
            var grid2 = new Grid
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 250,
                Margin = new Thickness(0, 10, 0, 0)
            };
            grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            grid2.Children.Add(signInLabel, 0, 0);
            grid2.Children.Add(signInButton, 1, 0);

            // Children stack from top to bottom in the order listed here, with the upgrade button
            // and sign-in row appended afterwards.
            var topStack = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = 10,
                Spacing = 5,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 350,
                Children =
                {
                    stepByStep,separator,grid1,
                    choosePlan,separator2,
                    planSwitchGrid,
                }
            };

            // Added after the initializer so both end up below the plan switch, the upgrade button
            // first.
            topStack.Children.Add(upgradeButton);
            topStack.Children.Add(grid2);

            // Wrapping the stack in a ScrollView lets the content scroll when it is taller than
            // the screen, for example when the taller 130-high bullet label is in use.
            Content = new ScrollView { BackgroundColor = Color.White, Content = topStack };
        }
    }
}
