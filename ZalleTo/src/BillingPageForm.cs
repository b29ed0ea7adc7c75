/*
 * Builds an account and billing settings panel from the locally stored user state, which the
 * constructor refreshes before reading it. Subscription, pause, credit and end date values decide
 * which rows, dates and actions appear. Tappable labels act as buttons: each one's tap re-raises a
 * public event, so the hosting page does the real work of managing billing, changing email or
 * password, restoring, signing out and clearing history. The layout is built once in the
 * constructor. UpdateAfterRestore later changes a few of the public labels in place instead of
 * rebuilding.
 */
using System;
using Xamarin.Forms;

namespace ZalleTo
{
	public class BillingPageForm : ContentView
	{
		/// <summary>
		/// The constructor declares locals with the same names as syvilinBlue, syvilinGreen and
		/// syvilinRed, which shadow these there; UpdateAfterRestore reads these static ones.
		/// </summary>
		private static Color darkGrey = Color.FromHex ("444444");
		private static Color lightGrey = Color.FromHex ("F0F0F0");
		private static Color syvilinBlue = Color.FromHex("738dc3");
		private static Color syvilinGreen = Color.FromHex("008000");
		private static Color syvilinRed = Color.FromHex("B81717");
		/// <summary>
		/// These labels stand in for buttons. They are public so a host can read or change them
		/// after construction, as UpdateAfterRestore does with subscriptionInfo and
		/// restoreSubscriptionButton.
		/// </summary>
		public Label manageBillingButton;
		public Label updateEmailButton;
		public Label updatePasswordButton;
		public Label restoreSubscriptionButton;
		public Label signoutButton;

		public Label emailLabel;
		public Label passwordStarLabel;

		public Label manageBillingLabel;

		public Label updateAccountLabel;
		public Label updatePasswordLabel;

		public Label stepByStep;

		public Label subscriptionInfo;
		public Label subscriptionLabel;

		public Label tutoringInfo;
		public Label tutoringLabel;

		public Label dateLabel;
		public Label dateInfo;

		public Label stepByStepCreditsLabel;
		public Label stepByStepCreditsInfo;

		public Label chatLabel;

		public Label clearHistoryButton;

		/// <summary>
		/// Each event is invoked directly by its tap handler with no null check. A handler must be
		/// attached before the matching label can be tapped, or the tap throws
		/// NullReferenceException.
		/// </summary>
		public event EventHandler manageBilling;
		public event EventHandler updateEmail;
		public event EventHandler updatePassword;
		public event EventHandler restoreSubscription;
		public event EventHandler signout;
		public event EventHandler clearHistory;

		/// <summary>
		/// Each tap handler forwards the sender and arguments unchanged, so subscribers receive the
		/// tapped Label as sender.
		/// </summary>
		private void ManageBilling_Clicked(object sender, EventArgs e) {
			manageBilling(sender, e);
		}
		private void UpdateEmail_Clicked(object sender, EventArgs e) {
			updateEmail(sender, e);
		}
		private void UpdatePassword_Clicked(object sender, EventArgs e) {
			updatePassword(sender, e);
		}
		private void Signout_Clicked(object sender, EventArgs e) {
			signout(sender, e);
		}
		private void RestoreSubscription_Clicked(object sender, EventArgs e) {
			restoreSubscription(sender, e);
		}
		private void ClearHistory_Clicked(object sender, EventArgs e) {
			clearHistory(sender, e);
		}

		/// <summary>
		/// Set by the constructor and never both true. Each stays false unless the subscription
		/// source is SubscriptionSources.Recurly with the matching status.
		/// </summary>
		public bool RecurlyPausePending = false;
		public bool RecurlyPaused = false;

		/// <summary>
		/// Divisor used by GetFontSize; it starts at 1 and is replaced from Globals at the top of
		/// the constructor.
		/// </summary>
		public decimal fontScale = 1;


		/// <summary>
		/// screenWidth drives the grid and label widths. isAndroid adds 5 to most row heights,
		/// drops the top margin and skips the ScrollView wrapper.
		/// </summary>
		public BillingPageForm (bool isAndroid = false, int screenWidth = 350) {

			// This assignment must come before the first GetFontSize call below, or sizes would be
			// computed with the default scale of 1.
			fontScale = Globals.GetFontScale();

			// Extra height added to most rows and labels: 0 normally, 5 on Android, so a 30-high
			// grid row becomes 35.
			int rowBaseHeight = 0;
			if (isAndroid) { rowBaseHeight = 5; }

			int topMargin = 20;
			if (isAndroid) { topMargin = 0; }

			// The user state is refreshed once here, and every branch below reads this same
			// snapshot.
			UserStateDTO userState = UserStateDTO.getLocal();
			userState.refreshUserState ();

			Color grey = Color.FromHex ("444444");
			Color greyLight = Color.FromHex ("F0F0F0");
			Color syvilinBlue = Color.FromHex("738dc3");
			Color syvilinGreen = Color.FromHex("008000");
			Color syvilinRed = Color.FromHex("B81717");

			// Pause pending takes precedence. For example, source Recurly with status PausePending
			// gives (true, false), status Paused gives (false, true), and any other source gives
			// (false, false).
			if (userState.MWSubscriptionSource == SubscriptionSources.Recurly && userState.SubscriptionStatus == SubscriptionStatus.PausePending) {
				RecurlyPausePending = true;

				RecurlyPaused = false;

			} else {
				RecurlyPausePending = false;

				if (userState.MWSubscriptionSource == SubscriptionSources.Recurly && userState.SubscriptionStatus == SubscriptionStatus.Paused) {
					RecurlyPaused = true;

				} else {
					RecurlyPaused = false;

				}
			}


			// The API call runs synchronously inside the constructor and only for users without
			// the StepByStep role. Role holders keep 0 credits, so no credit label appears and row
			// 0 stays short.
			int sbsCredits = 0;
			if (!userState.HasRole(UserRoles.StepByStep)) {
				getCreditsForUserResponse creditResult = API.GetCreditsForUser (new getCreditsForUserRequest () {
					UserID = userState.userId,
					Type = CreditType.StepByStep
				});
				sbsCredits = creditResult.Credits;
			}

			stepByStep = new Label{ TextColor = grey, Text = Globals.GetLocalizedString("access_label"), FontSize = GetFontSize(18)};
			stepByStep.HeightRequest = 18 + rowBaseHeight;
			stepByStep.HorizontalOptions = LayoutOptions.FillAndExpand;
			stepByStep.FontAttributes = FontAttributes.Bold;
			stepByStep.Margin = new Thickness (0, topMargin, 0, 0);

			BoxView stepByStepBorder = new BoxView ();
			stepByStepBorder.BackgroundColor = greyLight;
			stepByStepBorder.HeightRequest = 1;
			stepByStepBorder.HorizontalOptions = LayoutOptions.Fill;
			stepByStepBorder.Margin = new Thickness (0, 0, 0, 20);


			// The width request is the screen width less 30. With the default 350 the grid
			// requests 320, and the second column gets 350 - 120 = 230.
			var grid = new Grid {HorizontalOptions = LayoutOptions.Start, ColumnSpacing = 0, WidthRequest = screenWidth-30, RowSpacing = 0};
			grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(150)});
			grid.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(screenWidth-120)});
			// Row 0 grows to 50 (55 on Android) when a credit label will be added, leaving room
			// for its 20-point top margin.
			if (sbsCredits > 0)
			{
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (50+rowBaseHeight) });

			} else {
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (30+rowBaseHeight) });
			}


			subscriptionLabel = new Label{Text = Globals.GetLocalizedString("stepbystep_label"), TextColor = grey};
			subscriptionLabel.HeightRequest = 25 + rowBaseHeight;
			subscriptionLabel.WidthRequest = screenWidth - 50;
			subscriptionLabel.FontSize = GetFontSize(16);
			subscriptionLabel.Margin = new Thickness (0, 0, 0, 0);
			subscriptionLabel.HorizontalOptions = LayoutOptions.Start;

			subscriptionInfo = new Label {HeightRequest = 25 + rowBaseHeight, WidthRequest = screenWidth - 50, FontSize = GetFontSize(16) };
			subscriptionInfo.Margin = new Thickness (0, 0, 0, 0);
			subscriptionInfo.HorizontalOptions = LayoutOptions.Start;

			// The text depends only on the StepByStep role. An unsubscribed user who still has
			// credits sees the red off text plus the credit count.
			if (userState.HasRole(UserRoles.StepByStep))
			{
				subscriptionInfo.TextColor = syvilinGreen;
				subscriptionInfo.Text = Globals.GetLocalizedString("account_on");

			}
			else
			{
				subscriptionInfo.TextColor = syvilinRed;
				subscriptionInfo.Text = Globals.GetLocalizedString("account_off");
			}
				
			grid.Children.Add (subscriptionLabel, 0, 0);
			grid.Children.Add (subscriptionInfo, 1, 0);


			// The credit label goes into the same cell (0,0) as subscriptionLabel. Its top margin
			// of 20 inside the taller row places it below that text.
			if (sbsCredits > 0) {
				stepByStepCreditsLabel = new Label{TextColor = syvilinGreen, Text = sbsCredits.ToString() + " " + Globals.GetLocalizedString("sbs_credits_label")};
				stepByStepCreditsLabel.HeightRequest = 25 + rowBaseHeight;
				stepByStepCreditsLabel.WidthRequest = screenWidth - 50;
				stepByStepCreditsLabel.FontSize = GetFontSize(13);
				stepByStepCreditsLabel.Margin = new Thickness (0, 20, 0, 5);
				stepByStepCreditsLabel.HorizontalOptions = LayoutOptions.Start;

				grid.Children.Add (stepByStepCreditsLabel, 0, 0);
		
			}






			dateLabel = new Label{Text = "Ends:", TextColor = grey};
			dateLabel.HeightRequest = 25 + rowBaseHeight;
			dateLabel.WidthRequest = screenWidth - 50;
			dateLabel.FontSize = GetFontSize(17);
			dateLabel.Margin = new Thickness (0, 0, 0, 0);
			dateLabel.HorizontalOptions = LayoutOptions.Start;

			dateInfo = new Label{TextColor = grey};
			dateInfo.HeightRequest = 25 + rowBaseHeight;
			dateInfo.WidthRequest = screenWidth - 50;
			dateInfo.FontSize = GetFontSize(16);
			dateInfo.Margin = new Thickness (0, 0, 0, 0);
			dateInfo.HorizontalOptions = LayoutOptions.Start;

			// If the end date is still ahead, Admin-sourced or cancelled subscriptions say "ends
			// on" and the rest say "renews". If it has passed, only a paused subscription still
			// says "renews"; all others say "ended on".
			if (userState.subEndDate >= DateTime.Now) {
				if (userState.MWSubscriptionSource == SubscriptionSources.Admin || userState.SubscriptionStatus == SubscriptionStatus.Cancelled) {
					dateLabel.Text = Globals.GetLocalizedString("account_ends_on");
				} else { //pending auto-pay
					dateLabel.Text = Globals.GetLocalizedString("account_renews");
				}
			} else {
				if (RecurlyPaused) {
					dateLabel.Text = Globals.GetLocalizedString("account_renews");
				} else {
					dateLabel.Text = Globals.GetLocalizedString("account_ended_on");
				}
			}

			// End dates not after this cutoff count as absent. No date row is added then, so the
			// grid keeps only row 0.
			if (userState.subEndDate > new DateTime(2000, 1, 1)) {
				try {
					// For status Paused, whatever its source, the next billing date is shown
					// instead of the end date.
					if (userState.SubscriptionStatus == SubscriptionStatus.Paused) {
						dateInfo.Text = userState.nextBillingDate.ToString("MMMMM dd, yyyy");
					} else {
						dateInfo.Text = userState.subEndDate.ToString("MMMMM dd, yyyy");
					}
				} catch (Exception) {
					if (userState.SubscriptionStatus == SubscriptionStatus.Paused) {
						dateInfo.Text = userState.nextBillingDate.ToString();
					} else {
						dateInfo.Text = userState.subEndDate.ToString();
					}
				}
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (30 + rowBaseHeight) });
				grid.Children.Add (dateLabel, 0, 1);
				grid.Children.Add (dateInfo, 1, 1);


				// A pause pending or paused subscription gets an extra renewal row showing
				// nextBillingDate, placed at grid row 3.
				if (RecurlyPausePending || RecurlyPaused) {
					grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (30 + rowBaseHeight) });

					Label dateLabel2 = new Label{Text = Globals.GetLocalizedString("account_renews"), TextColor = grey};
					dateLabel2.HeightRequest = 25 + rowBaseHeight;
					dateLabel2.WidthRequest = screenWidth - 50;
					dateLabel2.FontSize = GetFontSize(17);
					dateLabel2.Margin = new Thickness (0, 0, 0, 0);
					dateLabel2.HorizontalOptions = LayoutOptions.Start;

					Label dateInfo2 = new Label{Text = userState.nextBillingDate.ToString("MMMMM dd, yyyy"), TextColor = grey};
					dateInfo2.HeightRequest = 25 + rowBaseHeight;
					dateInfo2.WidthRequest = screenWidth - 50;
					dateInfo2.FontSize = GetFontSize(16);
					dateInfo2.Margin = new Thickness (0, 0, 0, 0);
					dateInfo2.HorizontalOptions = LayoutOptions.Start;

					grid.Children.Add (dateLabel2, 0, 3);
					grid.Children.Add (dateInfo2, 1, 3);
				}
			}

			manageBillingLabel = new Label { TextColor = grey, Text = "MANAGE BILLING", FontSize = GetFontSize(18) };
			manageBillingLabel.HeightRequest = 18 + rowBaseHeight;
			manageBillingLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
			manageBillingLabel.FontAttributes = FontAttributes.Bold;
			manageBillingLabel.Margin = new Thickness (0, 25, 0, 0);

			BoxView manageBillingBorder = new BoxView ();
			manageBillingBorder.BackgroundColor = greyLight;
			manageBillingBorder.HeightRequest = 1;
			manageBillingBorder.HorizontalOptions = LayoutOptions.Fill;
			manageBillingBorder.Margin = new Thickness (0, 0, 0, 20);

			// Each action label pairs a TapGestureRecognizer with one of the private forwarders
			// above. This pattern repeats for every button-like label that follows.
			manageBillingButton = new Label{Text = "Manage Billing",
				BackgroundColor = Color.White,
				FontSize = GetFontSize(17),
				TextColor = syvilinBlue,
				HeightRequest = 25,
				WidthRequest = 150,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Margin = new Thickness(0, 10, 0, 10),
			};
			var manageBillingClick = new TapGestureRecognizer ();
			manageBillingClick.Tapped += ManageBilling_Clicked;
			manageBillingButton.GestureRecognizers.Add (manageBillingClick);

			restoreSubscriptionButton = new Label{Text = Globals.GetLocalizedString("restore_subscription"),
				BackgroundColor = Color.White,
				FontSize = GetFontSize(17),
				TextColor = syvilinBlue,
				HeightRequest = 25,
				WidthRequest = 300,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Margin = new Thickness(0, 10, 0, 10),
			};
			var restoreSubscriptionClick = new TapGestureRecognizer ();
			restoreSubscriptionClick.Tapped += RestoreSubscription_Clicked;
			restoreSubscriptionButton.GestureRecognizers.Add (restoreSubscriptionClick);

			updateAccountLabel = new Label { TextColor = grey, Text = "SYVILIN ID", FontSize = GetFontSize(18) };
			updateAccountLabel.HeightRequest = 18 + rowBaseHeight;
			updateAccountLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
			updateAccountLabel.FontAttributes = FontAttributes.Bold;
			updateAccountLabel.Margin = new Thickness (0, 25, 0, 0);

			BoxView updateAccountBorder = new BoxView ();
			updateAccountBorder.BackgroundColor = greyLight;
			updateAccountBorder.HeightRequest = 1;
			updateAccountBorder.HorizontalOptions = LayoutOptions.Fill;
			updateAccountBorder.Margin = new Thickness (0, 0, 0, 20);

			emailLabel = new Label{Text = userState.email, TextColor = grey, FontSize = GetFontSize(17) };
			emailLabel.HeightRequest = 18 + rowBaseHeight;
			emailLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
			emailLabel.FontAttributes = FontAttributes.Bold;
			emailLabel.Margin = new Thickness (0, 0, 0, 0);

			updateEmailButton = new Label{Text = "Change Email",
				BackgroundColor = Color.White,
				FontSize = GetFontSize(17),
				TextColor = syvilinBlue,
				HeightRequest = 25,
				WidthRequest = 150,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Margin = new Thickness(0, 25, 0, 10),
			};
			var updateEmailClick = new TapGestureRecognizer ();
			updateEmailClick.Tapped += UpdateEmail_Clicked;
			updateEmailButton.GestureRecognizers.Add (updateEmailClick);


			updatePasswordLabel = new Label { TextColor = grey, Text = "PASSWORD", FontSize = GetFontSize(17) };
			updatePasswordLabel.HeightRequest = 18 + rowBaseHeight;
			updatePasswordLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
			updatePasswordLabel.FontAttributes = FontAttributes.Bold;
			updatePasswordLabel.Margin = new Thickness (0, 25, 0, 0);

			BoxView updatePasswordBorder = new BoxView ();
			updatePasswordBorder.BackgroundColor = greyLight;
			updatePasswordBorder.HeightRequest = 1;
			updatePasswordBorder.HorizontalOptions = LayoutOptions.Fill;
			updatePasswordBorder.Margin = new Thickness (0, 0, 0, 20);

			passwordStarLabel = new Label{Text = "******", TextColor = grey, FontSize = GetFontSize(17) };
			passwordStarLabel.HeightRequest = 18;
			passwordStarLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
			passwordStarLabel.FontAttributes = FontAttributes.Bold;
			passwordStarLabel.Margin = new Thickness (0, 0, 0, 0);

			updatePasswordButton = new Label{Text = "Change Password",
				BackgroundColor = Color.White,
				FontSize = GetFontSize(17),
				TextColor = syvilinBlue,
				HeightRequest = 25,
				WidthRequest = 150,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Margin = new Thickness(0, 0, 0, 10),
			};
			var updatePasswordClick = new TapGestureRecognizer ();
			updatePasswordClick.Tapped += UpdatePassword_Clicked;
			updatePasswordButton.GestureRecognizers.Add (updatePasswordClick);

			signoutButton = new Label{Text = "Sign Out",
				BackgroundColor = Color.White,
				FontSize = GetFontSize(17),
				TextColor = syvilinBlue,
				HeightRequest = 25,
				WidthRequest = 150,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Margin = new Thickness(0, 0, 0, 10),
			};
			var signoutClick = new TapGestureRecognizer ();
			signoutClick.Tapped += Signout_Clicked;
			signoutButton.GestureRecognizers.Add (signoutClick);


			chatLabel = new Label { TextColor = grey, Text = "CHAT", FontSize = GetFontSize(18) };
			chatLabel.HeightRequest = 18 + rowBaseHeight;
			chatLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
			chatLabel.FontAttributes = FontAttributes.Bold;
			chatLabel.Margin = new Thickness (0, topMargin, 0, 0);

			BoxView chatBorder = new BoxView ();
			chatBorder.BackgroundColor = greyLight;
			chatBorder.HeightRequest = 1;
			chatBorder.HorizontalOptions = LayoutOptions.Fill;
			chatBorder.Margin = new Thickness (0, 0, 0, 20);

			clearHistoryButton = new Label{Text = "Clear History",
				BackgroundColor = Color.White,
				FontSize = GetFontSize(17),
				TextColor = syvilinBlue,
				HeightRequest = 25,
				WidthRequest = 150,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Margin = new Thickness(0, 0, 0, 35),
			};
			var clearHistoryClick = new TapGestureRecognizer ();
			clearHistoryClick.Tapped += ClearHistory_Clicked;
			clearHistoryButton.GestureRecognizers.Add (clearHistoryClick);

			// The access section, grid and billing header are always shown. The rest is appended
			// conditionally below, so the order of the Add calls sets the on-screen order.
			StackLayout stackLayout = new StackLayout {
				BackgroundColor = Color.White,
				Padding = 10,
				Spacing = 5,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				WidthRequest = screenWidth,

				Children = {
					stepByStep,
					stepByStepBorder,
					grid,
					manageBillingLabel,
					manageBillingBorder
				},
			};

			// Only one billing action is shown. A paused pause-flagged subscription still gets
			// Manage Billing even if hasSubscription is false; otherwise Restore Subscription
			// appears.
			if (userState.hasSubscription() || RecurlyPaused) {
				stackLayout.Children.Add (manageBillingButton);
			} else {
				stackLayout.Children.Add (restoreSubscriptionButton);
			}

			// The account, sign-out and chat sections appear only for a positive userId. With
			// userId 0 the panel ends at the billing action.
			if (userState.userId > 0) {
				stackLayout.Children.Add (updateAccountLabel);
				stackLayout.Children.Add (updateAccountBorder);
				stackLayout.Children.Add (emailLabel);
				stackLayout.Children.Add (updateEmailButton);
				stackLayout.Children.Add (updatePasswordButton);

				stackLayout.Children.Add (signoutButton);

				stackLayout.Children.Add (chatLabel);
				stackLayout.Children.Add (chatBorder);
				stackLayout.Children.Add (clearHistoryButton);

			}

			// Outside Android the stack is wrapped in a ScrollView so it can scroll. On Android
			// the stack becomes the content directly.
			if (isAndroid == false) {
				//iOS
				ScrollView scrollView = new ScrollView ();
				scrollView.BackgroundColor = Color.White;
				scrollView.Content = stackLayout;
				scrollView.Padding = 0;
				scrollView.Margin = 0;

				this.Content = scrollView;
			} else { // android
				this.Content = stackLayout;
			}


		}

		/// <summary>
		/// Updates the panel in place after a restore instead of rebuilding it. The restore label
		/// is hidden and the subscription shown as on, while the local state is re-read without
		/// calling refreshUserState.
		/// </summary>
		public void UpdateAfterRestore() {
			UserStateDTO userState = UserStateDTO.getLocal();

			restoreSubscriptionButton.IsVisible = false;

			subscriptionInfo.TextColor = syvilinGreen;
			subscriptionInfo.Text = Globals.GetLocalizedString("account_on");

			// The constructor never assigns tutoringInfo, so this branch runs only if a caller has
			// set that label and the user has TutoringAccess.
			if (tutoringInfo != null && userState.HasRole (UserRoles.TutoringAccess)) {
				tutoringInfo.TextColor = syvilinGreen;
				tutoringInfo.Text = Globals.GetLocalizedString("account_on");
			}

		}

		/// <summary>
		/// Divides by fontScale and rounds with Convert.ToInt32, which rounds halves to even. For
		/// example, 18 at scale 1.5 gives 12, and 17 gives 11.33, which rounds to 11. A fontScale
		/// of 0 makes the decimal division throw DivideByZeroException.
		/// </summary>
		public int GetFontSize(int nonScaledSize) {
			return Convert.ToInt32 ((Decimal)nonScaledSize / fontScale);
		}

	}
}
