using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using System;

using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace ZalleTo.Droid
{
    /// <summary>
    /// Asks for a star rating and reports it through OnRatingDone.
    /// </summary>
    public class RateSolutionDialogFragment : MWDialogFragment
    {
        public const int activityId = 21;

        protected string solutionId;
        protected LinearLayout layForm;
        protected SyvilinRatingView rView;
        protected TextView done;
        protected bool isActive;

        public RateSolutionDialogFragment()
        {
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Get the layout inflater
            var inflater = (LayoutInflater)Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);

            var titleStub = inflater.Inflate(Resource.Layout.RateTitleStub, null);
            var contentView = inflater.Inflate(Resource.Layout.RateSolutionDialog, null);

            //Tapping around gets rid of the keyboard
            contentView.SetOnTouchListener(new KeyboardHideListener(this.Context));

            //Cache User Controls
            layForm = contentView.FindViewById<LinearLayout>(Resource.Id.layForm);
            rView = contentView.FindViewById<SyvilinRatingView>(Resource.Id.ratingView);
            // The rating view holds this fragment so it can call Submit.
            rView.fragment = this;
            done = contentView.FindViewById<TextView>(Resource.Id.done);

            // Use the Builder class for convenient dialog construction
            var builder = new AlertDialog.Builder(Activity);

            // Inflate and set the layout for the dialog
            // Pass null as the parent view because its going in the dialog layout            
            builder.SetCustomTitle(titleStub)
                // Add action buttons
                .SetView(contentView);

            return builder.Create();
        }

        public delegate void RatingDoneEventHandler(short rating, string comments);

        public event RatingDoneEventHandler OnRatingDone;

        public void Submit()
        {
            // A rating of zero means nothing is selected; an error is shown and the dialog stays
            // open.
            if (rView.Rating == 0)
            {
                var errorDialog = new ErrorDialogFragment(GetString(Resource.String.pleaseSelectRating), false);
                // Assumes the host context is a ProblemActivity.
                errorDialog.Show(((ProblemActivity)Context).SupportFragmentManager, "ErrorDialogFragment");
                return;
            }

            // Comments are always sent empty; OnRatingDone must have a subscriber or this throws.
            OnRatingDone((short)rView.Rating, string.Empty);
            Dismiss();
        }
    }
}
