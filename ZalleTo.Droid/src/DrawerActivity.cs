/*
 * Base activity that builds the shared screen frame: a left navigation drawer of subjects, a
 * toolbar with an options menu, a snackbar container and a loading dialog. Init sets the content
 * layout and then calls LoadDrawer, which itself calls LoadToolbar, and then LoadSnackbar. The
 * menu and drawer handlers use the fields these calls fill, so Init has to run before the user can
 * reach them. Much of the behaviour branches on the simple name of the runtime Java class: only
 * ProblemActivity gets the action menu, subject titles and web view notifications, and other
 * screens treat the home button as back. The chosen subject is stored in Config under "subject"
 * and read back when the drawer loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V4.App;

using Android.Text;
using Android.Text.Style;
using static Android.Views.View;
using ZalleTo.Droid.Classes;


namespace ZalleTo.Droid
{
    [Activity(Label = "@string/app_name", Icon = "@mipmap/ic_launcher", Theme = "@style/Theme.Syvilin")]
    public class DrawerActivity : AppCompatActivity
    {
        /// <summary>
        /// Created in LoadDrawer. OnOptionsItemSelected hands every selected item to it, so
        /// LoadDrawer must have run before the options menu is used.
        /// </summary>
        private ActionBarDrawerToggle mDrawerToggle;
        private DrawerLayout mDrawerLayout;
        public Android.Support.V7.Widget.Toolbar mToolbar;
        /// <summary>
        /// Guards ShowLoading against stacking a second progress dialog. HideLoading clears it.
        /// </summary>
        protected bool progressVisible { get; set; }
        public bool inPreTutorSession;
        /// <summary>
        /// Set by StartTutorSession and cleared by EndTutorSession.
        /// </summary>
        public bool inTutorSession;
        public bool isTablet;
        public Android.Support.Design.Widget.NavigationView navView { get; set; }
        public Android.Support.Design.Widget.CoordinatorLayout clSnackbar;
        /// <summary>
        /// The most recent dialog created by ShowLoading; HideLoading dismisses it.
        /// </summary>
        protected SyvilinProgressFragment progressDialog;

        /// <summary>
        /// The order matters here: the layout must be set before LoadDrawer and LoadSnackbar look
        /// up views by id inside it.
        /// </summary>
        protected virtual void Init()
        {
            Xamarin.Forms.Forms.Init(this, null);
            this.progressVisible = false;
            SetContentView(Resource.Layout.MainDrawerLayout);
            LoadDrawer();
            LoadSnackbar();

        }
        
        /// <summary>
        /// Switches to the dialog theme on phones only, and tablets keep their current theme. On
        /// Android, SetTheme generally has to be called before the content view is set for it to
        /// take effect.
        /// </summary>
        public void SetupDialog()
        {
            if ( !LayoutHelper.isTablet() )
            {
                SetTheme(Resource.Style.AppTheme_Dialog);
            }
        }

        /// <summary>
        /// Does nothing on phones. On tablets the height is passed to LayoutHelper as is, including
        /// the default of 0.
        /// </summary>
        public void SetDialogSize(int customHeight = 0)
        {
            if ( LayoutHelper.isTablet() )
            {
                LayoutHelper.SetDialogSize(customHeight);
            }

        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Xamarin.Forms is initialised again with this activity on every resume, and the analytics
        /// tracker is rebound to it, so both follow whichever screen is in front.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            Xamarin.Forms.Forms.Init(this, null);
            // analytics
            AnalyticsHelper.SetTracker(this);
            AnalyticsHelper.SetUncaughtExceptionReporting();
        }

        /// <summary>
        /// Returns true in every case so that the menu is displayed, but only ProblemActivity gets
        /// items inflated into it; other screens show an empty menu.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if ( this.Class.SimpleName != "ProblemActivity" )
            {
                return true;
            }

            MenuInflater.Inflate(Resource.Menu.ProblemActions, menu);
            return true;
        }

        /// <summary>
        /// The class-name guard matters because the FindItem results are used without null checks,
        /// and those items exist only in the ProblemActions menu that OnCreateOptionsMenu inflates
        /// for ProblemActivity. Signed-out users see Sign in and signed-in users see Account, so
        /// exactly one of the two is visible. Upgrade visibility follows Globals.UpgradeAllowed.
        /// </summary>
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            if ( this.Class.SimpleName != "ProblemActivity" )
            {
                return true;
            }

            UserStateDTO userS = UserStateDTO.getLocal();
            bool isSignedOut = !userS.isSignedIn( );

            IMenuItem itemUpgrade = menu.FindItem(Resource.Id.action_upgrade);
            itemUpgrade.SetVisible(Globals.UpgradeAllowed);

            IMenuItem itemSignIn = menu.FindItem(Resource.Id.action_signin);
            itemSignIn.SetVisible(isSignedOut);
            IMenuItem itemAccount = menu.FindItem(Resource.Id.action_account);
            itemAccount.SetVisible(!isSignedOut);

            return true;
        }

        /// <summary>
        /// Each item goes first to the drawer toggle, then to tracking, and is then dispatched on
        /// its id. Handled ids return true, and any other id falls through to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // pass to mDrawerToggle so the back/hamburger button works
            // and we don't have to override OnBackPressed
            mDrawerToggle.OnOptionsItemSelected(item);

            Intent intent = null;
            // Any exception from tracking is swallowed, so a logging failure does not stop the
            // menu action.
            try
            {
                Globals.TrackEvent("menu", "touch", item.TitleCondensedFormatted.ToString(), "");
            } catch (Exception)
            {
            }

            UserStateDTO user = UserStateDTO.getLocal();

            switch (item.ItemId)
            {
                // Does nothing if the user is already on an upgrade screen. A user without the
                // Free role goes to UpgradeActivity with sign-up shown. A Free user who lacks Paid
                // is routed by email, then by language. A user with both roles gets no navigation,
                // and the item still counts as handled.
                case Resource.Id.action_upgrade:
                    if ( this.Class.SimpleName == "UpgradeActivity" || this.Class.SimpleName == "UpgradeTutorActivity" )
                    {
                        return true;
                    }
                    Globals.TrackEvent("settings", "touch", "upgrade", "");
                    if ( !user.HasRole(UserRoles.Free) )
                    {
                        intent = new Intent(this, typeof(UpgradeActivity));
                        intent.PutExtra("showSignUp", true);
                        this.StartActivity(intent);
                    }
                    else if (!user.HasRole(UserRoles.Paid))
                    {
                        // Accounts whose email ends in "@syvilin" are sent to create a real
                        // account first, with the upgrade flag set.
                        if (user.email.EndsWith("@syvilin") )
                        {
                            intent = new Intent(this, typeof(CreateAccountActivity));
                            intent.PutExtra("showUpgrade", true);
                            this.StartActivity(intent);
                        }
                        else if ( Globals.isEnglish() )
                        {
                            intent = new Intent(this, typeof(UpgradeTutorActivity));
                            this.StartActivity(intent);
                        } else
                        {
                            // Users of non-English builds cannot reach the upgrade screen; they
                            // get a message dialog about contacting support instead.
                            ErrorDialogFragment messageDialog = new ErrorDialogFragment(Resources.GetString(Resource.String.upgrade_contact_support), false, "");
                            messageDialog.Show(SupportFragmentManager, "UpgradeErrorFragment");
                        }
                    }
                    return true;

                // Does nothing if the user is already on AccountActivity.
                case Resource.Id.action_account:
                    if ( this.Class.SimpleName == "AccountActivity" )
                    {
                        return true;
                    }
                    Globals.TrackEvent("settings", "touch", "account", "");

                    // The same "@syvilin" email check as for upgrade: those accounts are sent to
                    // create an account instead of to subscriptions.
                    if ( user.email.EndsWith("@syvilin") )
                    {
                        intent = new Intent(this, typeof(CreateAccountActivity));
                        intent.PutExtra("showAccount", true);
                        this.StartActivity(intent);
                    } else
                    {
                        intent = new Intent(this, typeof(SubscriptionActivity));
                        // Request code 9 lets this activity tell the subscription screen's result
                        // apart when it returns.
                        NavigationHelper.StartActivityForResult(this, intent, 9);
                    }
                    return true;

                case Resource.Id.action_examples:
                    if ( this.Class.SimpleName == "ExamplesActivity" )
                    {
                        return true;
                    }
                    Globals.TrackEvent("settings", "touch", "examples", "");
                    OpenExamples();
                    return true;
                // Uses request code 2, the same code that OpenSignUp uses for a plain sign-up, so
                // the two results arrive under one code.
                case Resource.Id.action_signin:
                    Globals.TrackEvent("account", "touch", "signin", "");
                    intent = new Intent(this, typeof(SignInUpActivity));
                    intent.PutExtra("mode", "signin");
                    NavigationHelper.StartActivityForResult(this, intent, 2);
                    return true;

                case Resource.Id.action_about:
                    if ( this.Class.SimpleName == "AboutActivity" )
                    {
                        return true;
                    }
                    Globals.TrackEvent("settings", "touch", "about", "");
                    intent = new Intent(this, typeof(AboutActivity));
                    NavigationHelper.StartActivity(this, intent);
                    return true;

                case Resource.Id.action_help:
                    Globals.TrackEvent("button", "touch", "help", "");
                    // ACTION_VIEW with an https URI hands the help page to whatever app handles
                    // web links, usually a browser.
                    intent = new Intent(Intent.ActionView);
                    intent.SetData(Android.Net.Uri.Parse("https://helpdesk.example"));
                    NavigationHelper.StartActivity(this, intent);
                    return true;

                // On every screen except ProblemActivity, the home button acts as back and
                // finishes the activity. On ProblemActivity it toggles the left drawer instead.
                case Android.Resource.Id.Home:
                    if ( this.Class.SimpleName != "ProblemActivity" )
                    {
                        Globals.TrackEvent("actionbar", "touch", "back", "");
                        this.Finish();
                    }
                    else if ( mDrawerLayout.IsDrawerOpen((int)GravityFlags.Left) )
                    {
                        mDrawerLayout.CloseDrawer((int)GravityFlags.Left);
                    }
                    else
                    {
                        mDrawerLayout.OpenDrawer((int)GravityFlags.Left);
                    }
                        return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Builds the drawer, its toggle, its width and the toolbar, and wires the subject
        /// selection handler. It relies on Init having already set MainDrawerLayout.
        /// </summary>
        protected void LoadDrawer()
        {
            mDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);

            mDrawerToggle = new ActionBarDrawerToggle(
                this,
                mDrawerLayout,
                Resource.String.openDrawerContentDescRes,
                Resource.String.closeDrawerContentDescRes);

            mDrawerLayout.AddDrawerListener(mDrawerToggle);
            // Locked closed means the user cannot swipe the drawer open. It can still be opened in
            // code, as the home button does in OnOptionsItemSelected.
            mDrawerLayout.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);//Lock Fixing for ReadProblem page side menu

            // set up the left nav drawer

            navView = FindViewById<Android.Support.Design.Widget.NavigationView>(Resource.Id.navView);
            // Remove coloring from the icons
            navView.ItemIconTintList = null;

            LayoutHelper.SetSizes();
            // Example: on a screen 1080 px wide the drawer is 810 px, and on a tablet 1600 px wide
            // it becomes 800 px.
            int newWidth = (int) (Resources.DisplayMetrics.WidthPixels * 0.75f); // this will create a drawer that takes 75% of the screen
            // The tablet test compares LayoutHelper.dp.X, which SetSizes fills above, with
            // tabletCutoffSize. It is the same test used for the item sizes below.
            if (LayoutHelper.dp.X > LayoutHelper.tabletCutoffSize) // if we're on a tablet
            {
                // this will ensure the nav drawer is only 50% of the screen (it'd be too wide otherwise)
                newWidth = (int)(Resources.DisplayMetrics.WidthPixels * 0.5f);
            }

            // Update the width of the drawer
            var layoutParams = (DrawerLayout.LayoutParams) navView.LayoutParameters;
            layoutParams.Width = newWidth;
            navView.LayoutParameters = layoutParams;

            // make the nav items bigger if on a tablet
            if ( LayoutHelper.dp.X > LayoutHelper.tabletCutoffSize )
            {
                // On tablets, each drawer title is replaced with a span at 1.25 times its size
                // over its full length.
                for (int i = 0; i < navView.Menu.Size(); i++)
                {
                    IMenuItem itemView = navView.Menu.GetItem(i);

                    var title = new SpannableString(itemView.TitleFormatted.ToString());
                    title.SetSpan(new RelativeSizeSpan(1.25f), 0, title.Length(), SpanTypes.ExclusiveExclusive);

                    itemView.SetTitle(title);
                }
            }

            navView.RequestLayout(); // update the width and layout

            // LoadToolbar has to come before UpdateSubject because SetSubjectTitle writes to the
            // SupportActionBar that SetSupportActionBar creates. For ProblemActivity, this means
            // the subject is applied twice: once inside LoadToolbar and once on the next line.
            LoadToolbar();

            // load the current subject into the nav drawer
            UpdateSubject(Config.Get("subject"));

            // On a drawer selection, the subject is saved and the history pages are reset. Other
            // screens then start ProblemActivity, which reads the subject back from Config. On
            // ProblemActivity itself, the viewport is reloaded only when the switch moves into or
            // out of graphing.
            navView.NavigationItemSelected += (sender, e) =>
            {
                // go to screen based on menuresid

                string newSubject = GetSubjectFromMenu(e.MenuItem);
                UpdateSubject(newSubject);

                Globals.ResetHistoryPages();
                mDrawerLayout.CloseDrawers();

                if ( this.Class.SimpleName != "ProblemActivity" )
                {
                    Intent intent = new Intent(this, typeof(ProblemActivity));
                    // we don't need to do any loading of the subject or clearing of the problem because ProblemActivity will do it based on the config
                    // it's better if ProblemActivity does it because when this method (through SetBasicEventHandler) calls OnClick, something else overrides the OnClick
                    //  (since OnClick doesn't always work)

                    NavigationHelper.StartActivity(this, intent);
                } else
                {
                    ProblemActivity problemActivity = this as ProblemActivity;
                    bool oldGraphState = problemActivity.IsGraphing;
                    // GetSubjectFromMenu returns "Graphing", which lowercases to "graphing" and
                    // sets IsGraphing to true. Going from Graphing to "Algebra" flips it to false,
                    // which triggers LoadViewport.
                    problemActivity.IsGraphing = (newSubject.ToLower() == "graph" || newSubject.ToLower() == "graphing");
                    if ( oldGraphState != problemActivity.IsGraphing )
                    {
                        problemActivity.LoadViewport();
                    }
                }
            };

            // Syncs the toggle's indicator with the drawer's current open or closed state after
            // setup.
            mDrawerToggle.SyncState();
        }
        
        protected void LoadToolbar()
        {
            mToolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(mToolbar);

            if (this.Class.SimpleName == "ProblemActivity")
            {
                UpdateSubject(Config.Get("subject"));
            }

            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // An elevation of 4 dp is converted to pixels for the current screen density.
            SupportActionBar.Elevation = AndroidHelper.DipsToPixels(this,4);
        }

        protected void LoadSnackbar()
        {
            clSnackbar = FindViewById<Android.Support.Design.Widget.CoordinatorLayout>(Resource.Id.clSnackbar);

        }
        /// <summary>
        /// Turning off the drawer indicator lets the home button show the up arrow that LoadToolbar
        /// enabled, and the title is taken from the class name.
        /// </summary>
        protected void UpdateDrawerToBackButton()
        {
            SetActivityTitle(this.Class.SimpleName);
            mDrawerToggle.DrawerIndicatorEnabled = false;
        }

        /// <summary>
        /// A null or blank subject falls back to "Algebra". The subject is saved to Config on every
        /// screen, but the title, web view and keyboard updates below happen only on
        /// ProblemActivity.
        /// </summary>
        public void UpdateSubject(string newSubject)
        {
            if ( string.IsNullOrWhiteSpace(newSubject) )
            {
                newSubject = "Algebra";
            }

            Config.Set("subject", newSubject);

            // the rest of this method is only for the problem page - we don't want to mess up any other page
            if (this.Class.SimpleName != "ProblemActivity")
            {
                return;
            }
            ProblemActivity problemActivity = this as ProblemActivity;

            // the id of the nav drawer item that matches this subject
            SetSubjectTitle(newSubject);

            Globals.TrackEvent("drawer", "touch", newSubject, "");

            // don't send other calls to the activity if we're not finished loading yet
            if ( problemActivity.ViewportLoaded )
            {
                // trigger an event for the web views
                problemActivity.Chat.Publish("apps/subject/set", Globals_Android.PrepareSubjectForWebView(newSubject) );

                // A measured height of 0 means the keyboard view currently takes up no space, so
                // it is shown again for the new subject.
                if ( problemActivity.kView.MeasuredHeight == 0 )
                {
                    problemActivity.ShowKeyboard();
                }
            }

            if ( problemActivity.kView != null )
            {
                // Reloads the on-screen keyboard for the new subject, passing true as the second
                // argument.
                problemActivity.kView.LoadKeyboard(newSubject, true);
            }
        }


        /// <summary>
        /// While the dialog is visible, a second call returns before creating another fragment. Any
        /// exception is swallowed, and if Show throws, progressVisible stays false so that a later
        /// call tries again.
        /// </summary>
        public virtual void ShowLoading()
        {
            try
            {
                if (progressVisible)
                {
                    return;
                }

                progressDialog = new SyvilinProgressFragment();
                progressDialog.Show(SupportFragmentManager, "SyvilinProgressFragment");
                progressVisible = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Resets progressVisible even when no dialog was ever shown. Exceptions from Dismiss are
        /// swallowed, so the flag may not be reset if Dismiss throws.
        /// </summary>
        public virtual void HideLoading()
        {
            try
            {
                if ( progressDialog != null )
                {
                    progressDialog.Dismiss();
                }
                progressVisible = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing here. It is virtual so that subclasses can react when the page reports that
        /// it has loaded.
        /// </summary>
        public virtual void PageLoaded()
        {

        }

        /// <summary>
        /// Request code 17 identifies the result that comes back from the examples screen.
        /// </summary>
        public void OpenExamples()
        {
            var intent = new Intent(this, typeof(ExamplesActivity));
            this.StartActivityForResult(intent, 17);
        }

        /// <summary>
        /// Serialises viewStepsData to JSON with Json.NET and passes it as an extra. Unlike the
        /// overload below, it starts sign-up without asking for a result.
        /// </summary>
        public void OpenSignUp(ViewStepsData viewStepsData)
        {
            var intent = new Intent(this, typeof(SignInUpActivity));
            intent.PutExtra("mode", "signup");
            intent.PutExtra("viewStepsData", Newtonsoft.Json.JsonConvert.SerializeObject(viewStepsData) );

            this.StartActivity(intent);
        }

        public void OpenSignUp(bool forUpgrade = false)
        {
            var intent = new Intent(this, typeof(SignInUpActivity));
            intent.PutExtra("mode", "signup");

            // Request code 20 marks a sign-up started for an upgrade; 2 marks a plain sign-up and
            // is shared with the menu's sign-in.
            int resultId = forUpgrade ? 20 : 2;
            this.StartActivityForResult(intent, resultId);
        }

        /// <summary>
        /// The name argument is not used. The flag is set at once on the calling thread, but hiding
        /// the action bar is posted to the UI thread, because views must be changed there and
        /// callers such as the WebView bridge may not be on it.
        /// </summary>
        public void StartTutorSession(string name)
        {
            inTutorSession = true;
            this.RunOnUiThread(() =>
            {
                this.SupportActionBar.Hide();

            });
        }

        public void EndTutorSession()
        {
            inTutorSession = false;
            this.RunOnUiThread(() =>
            {
                this.SupportActionBar.Show();

            });
        }

        /// <summary>
        /// First sets the title to the raw subject string. Then all eleven subject items are reset
        /// to their white icons, and the item matching the stripped subject gets its non-white
        /// icon, a check mark and a localized title. A subject that matches no case keeps the raw
        /// title, and no item is checked by this method.
        /// </summary>
        private void SetSubjectTitle(string subject)
        {

            SupportActionBar.Title = subject;

            // make 'em all clear
            Dictionary<string, IMenuItem> menuItems = new Dictionary<string, IMenuItem>();

            menuItems.Add("basicmath", navView.Menu.FindItem(Resource.Id.action_basicmath));
            menuItems.Add("prealgebra", navView.Menu.FindItem(Resource.Id.action_prealgebra));
            menuItems.Add("algebra", navView.Menu.FindItem(Resource.Id.action_algebra));
            menuItems.Add("trigonometry", navView.Menu.FindItem(Resource.Id.action_trigonometry));
            menuItems.Add("precalculus", navView.Menu.FindItem(Resource.Id.action_precalculus));
            menuItems.Add("calculus", navView.Menu.FindItem(Resource.Id.action_calculus));
            menuItems.Add("statistics", navView.Menu.FindItem(Resource.Id.action_statistics));
            menuItems.Add("finitemath", navView.Menu.FindItem(Resource.Id.action_finitemath));
            menuItems.Add("linearalgebra", navView.Menu.FindItem(Resource.Id.action_linearalgebra));
            menuItems.Add("chemistry", navView.Menu.FindItem(Resource.Id.action_chemistry));
            menuItems.Add("graphing", navView.Menu.FindItem(Resource.Id.action_graphing));

            menuItems["basicmath"].SetIcon(GetDrawableSupport(Resource.Drawable.menu_basicmath_white));
            menuItems["prealgebra"].SetIcon(GetDrawableSupport(Resource.Drawable.menu_prealgebra_white));
            menuItems["algebra"].SetIcon(GetDrawableSupport(Resource.Drawable.menu_algebra_white));
            menuItems["trigonometry"].SetIcon(GetDrawableSupport(Resource.Drawable.menu_trigonometry_white));
            menuItems["precalculus"].SetIcon(GetDrawableSupport(Resource.Drawable.menu_precalculus_white));
            menuItems["calculus"].SetIcon(GetDrawableSupport(Resource.Drawable.menu_calculus_white));
            menuItems["statistics"].SetIcon(GetDrawableSupport(Resource.Drawable.menu_statistics_white));
            menuItems["finitemath"].SetIcon(GetDrawableSupport(Resource.Drawable.menu_finitemath_white));
            menuItems["linearalgebra"].SetIcon(GetDrawableSupport(Resource.Drawable.menu_linearalgebra_white));
            menuItems["chemistry"].SetIcon(GetDrawableSupport(Resource.Drawable.menu_chemistry_white));
            menuItems["graphing"].SetIcon(GetDrawableSupport(Resource.Drawable.menu_graphing_white));

            // The switch keys must match the menuItems keys; "graph" is the only extra value, and
            // it maps to the graphing item.
            string strippedSubject = Globals.StripSubject(subject);
            // set and color the appropriate menu item
            switch (strippedSubject)
            {
                case "basicmath":
                    menuItems[strippedSubject].SetIcon(GetDrawableSupport(Resource.Drawable.menu_basicmath));
                    menuItems[strippedSubject].SetChecked(true);
                    SupportActionBar.SetTitle(Resource.String.subject_basicmath);
                    break;
                case "prealgebra":
                    menuItems[strippedSubject].SetIcon(GetDrawableSupport(Resource.Drawable.menu_prealgebra));
                    menuItems[strippedSubject].SetChecked(true);
                    SupportActionBar.SetTitle(Resource.String.subject_prealgebra);
                    break;
                case "algebra":
                    menuItems[strippedSubject].SetIcon(GetDrawableSupport(Resource.Drawable.menu_algebra));
                    menuItems[strippedSubject].SetChecked(true);
                    SupportActionBar.SetTitle(Resource.String.subject_algebra);
                    break;
                case "trigonometry":
                    menuItems[strippedSubject].SetIcon(GetDrawableSupport(Resource.Drawable.menu_trigonometry));
                    menuItems[strippedSubject].SetChecked(true);
                    SupportActionBar.SetTitle(Resource.String.subject_trigonometry);
                    break;
                case "precalculus":
                    menuItems[strippedSubject].SetIcon(GetDrawableSupport(Resource.Drawable.menu_precalculus));
                    menuItems[strippedSubject].SetChecked(true);
                    SupportActionBar.SetTitle(Resource.String.subject_precalculus);
                    break;
                case "calculus":
                    menuItems[strippedSubject].SetIcon(GetDrawableSupport(Resource.Drawable.menu_calculus));
                    menuItems[strippedSubject].SetChecked(true);
                    SupportActionBar.SetTitle(Resource.String.subject_calculus);
                    break;
                case "statistics":
                    menuItems[strippedSubject].SetIcon(GetDrawableSupport(Resource.Drawable.menu_statistics));
                    menuItems[strippedSubject].SetChecked(true);
                    SupportActionBar.SetTitle(Resource.String.subject_statistics);
                    break;
                case "finitemath":
                    menuItems[strippedSubject].SetIcon(GetDrawableSupport(Resource.Drawable.menu_finitemath));
                    menuItems[strippedSubject].SetChecked(true);
                    SupportActionBar.SetTitle(Resource.String.subject_finitemath);
                    break;
                case "linearalgebra":
                    menuItems[strippedSubject].SetIcon(GetDrawableSupport(Resource.Drawable.menu_linearalgebra));
                    menuItems[strippedSubject].SetChecked(true);
                    SupportActionBar.SetTitle(Resource.String.subject_linearalgebra);
                    break;
                case "chemistry":
                    menuItems[strippedSubject].SetIcon(GetDrawableSupport(Resource.Drawable.menu_chemistry));
                    menuItems[strippedSubject].SetChecked(true);
                    SupportActionBar.SetTitle(Resource.String.subject_chemistry);
                    break;
                case "graphing":
                // "graph" and "graphing" both select the single graphing item.
                case "graph":
                    menuItems["graphing"].SetIcon(GetDrawableSupport(Resource.Drawable.menu_graphing));
                    menuItems["graphing"].SetChecked(true);
                    SupportActionBar.SetTitle(Resource.String.subject_graphing);
                    break;
            }

        }

        /// <summary>
        /// Context.GetDrawable(int) exists only from API 21. Older devices use
        /// Resources.GetDrawable(int) instead.
        /// </summary>
        protected Android.Graphics.Drawables.Drawable GetDrawableSupport(int resId)
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                return GetDrawable(resId);
            }
            else
            {
                return Resources.GetDrawable(resId);
            }
        }

        /// <summary>
        /// Maps known screen class names to localized titles, and any other class name becomes the
        /// window title as is.
        /// </summary>
        private void SetActivityTitle(string className)
        {
            switch (className)
            {
                case "UpgradeActivity":
                    SupportActionBar.SetTitle(Resource.String.upgrade);
                    break;
                case "AccountActivity":
                    SupportActionBar.SetTitle(Resource.String.account);
                    break;
                case "ExamplesActivity":
                    string subject = Globals.GetLocalizedString("subject_" + Globals.StripSubject(Config.Get("subject")));
                    SupportActionBar.Title = GetString(Resource.String.examples_of);
                    break;
                case "AboutActivity":
                    SupportActionBar.SetTitle(Resource.String.about);
                    break;
                case "AboutPrivacyActivity":
                    SupportActionBar.SetTitle(Resource.String.privacy_policy);
                    break;
                case "AboutTermsActivity":
                    SupportActionBar.SetTitle(Resource.String.terms_of_use);
                    break;
                case "SignInUpActivity":
                    SupportActionBar.SetTitle(Resource.String.signin);
                    break;
                case "EmailActivity":
                    SupportActionBar.SetTitle(Resource.String.email);
                    break;
                case "PasswordActivity":
                    SupportActionBar.SetTitle(Resource.String.password);
                    break;
                case "SubscriptionActivity":
                    SupportActionBar.SetTitle(Resource.String.account);
                    break;
                case "GraphActivity":
                    SupportActionBar.SetTitle(Resource.String.problem_type_graph);
                    break;
                default:
                    SupportActionBar.SetWindowTitle(className);
                    break;
            }
        }

        /// <summary>
        /// Maps drawer item ids to display subject names, which UpdateSubject then stores. An
        /// unknown id yields "Subject", which does not match any SetSubjectTitle case.
        /// </summary>
        private string GetSubjectFromMenu(IMenuItem menuItem)
        {
            switch (menuItem.ItemId)
            {
                case Resource.Id.action_basicmath:
                    return "Basic Math";
                case Resource.Id.action_prealgebra:
                    return "Pre-Algebra";
                case Resource.Id.action_algebra:
                    return "Algebra";
                case Resource.Id.action_trigonometry:
                    return "Trigonometry";
                case Resource.Id.action_precalculus:
                    return "Precalculus";
                case Resource.Id.action_calculus:
                    return "Calculus";
                case Resource.Id.action_statistics:
                    return "Statistics";
                case Resource.Id.action_finitemath:
                    return "Finite Math";
                case Resource.Id.action_linearalgebra:
                    return "Linear Algebra";
                case Resource.Id.action_chemistry:
                    return "Chemistry";
                case Resource.Id.action_graphing:
                    return "Graphing";
                default:
                    return "Subject";
            }
        }
        
        /// <summary>
        /// Passes the data string to analytics unchanged, as an "event" hit.
        /// </summary>
        public void GoogleAnalyticsEvent(string data)
        {
            AnalyticsHelper.Track("event", data);
        }
    }
}
