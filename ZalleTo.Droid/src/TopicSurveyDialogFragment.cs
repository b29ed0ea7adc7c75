using System;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using Syvilin;

using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace ZalleTo.Droid
{
    /// <summary>
    /// Collects a free-text topic suggestion along with the current editor input.
    /// </summary>
    public class TopicSurveyDialogFragment : AppCompatDialogFragment
    {
        public const int activityId = 24;

        protected EditText suggestion;
        protected Button submit;

        protected bool isActive;

        editorData editorState { get; set; }

        /// <summary>
        /// eState supplies the ASCII and MathML text sent with the suggestion.
        /// </summary>
        public TopicSurveyDialogFragment(editorData eState) : base()
        {
            editorState = eState;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Get the layout inflater
            var contentView = ((LayoutInflater)Activity.GetSystemService(Android.Content.Context.LayoutInflaterService)).Inflate(Resource.Layout.TopicSurveyDialog, null);

            //Tapping around gets rid of the keyboard
            contentView.SetOnTouchListener(new KeyboardHideListener(this.Context));

            //Cache User Controls
            suggestion = contentView.FindViewById<EditText>(Resource.Id.txtSuggestion);
            submit = contentView.FindViewById<Button>(Resource.Id.btnSubmit);
            // The suggestion is read only on submit, not while typing.
            submit.Click += Submit;

            // Use the Builder class for convenient dialog construction
            var builder = new AlertDialog.Builder(Activity);

            // Inflate and set the layout for the dialog
            // Pass null as the parent view because its going in the dialog layout            
            builder.SetView(contentView);

            return builder.Create();
        }

        protected async void Submit(object sender, EventArgs args)
        {
            var user = SyvilinUserDTO.getLocal();

            // The save call is not awaited, so the dialog closes without waiting for or checking
            // the result.
            API.saveTopicSurvey(
                new topicSurveyData
                {
                    inputText = editorState.asciiText,
                    presentationMathML = editorState.mathML,
                    comments = suggestion.Text
                }
            );

            Dismiss();
        }
    }
}
