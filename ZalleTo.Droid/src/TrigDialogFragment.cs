/*
 * Shows a grid of trigonometric function buttons and reports the one tapped. OnCreateDialog walks
 * the rows of the trig_func_parent layout in order, labelling each TextView from the next
 * TRIG_FUNCS row and attaching a click that calls Insert. Insert turns a power entry into its
 * three-letter name plus "^", raises OnTrigChosen with a TrigKey and closes the dialog.
 */
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.OS;
using Android.App;

namespace ZalleTo.Droid
{
    public class TrigDialogFragment : MWDialogFragment
    {
        public delegate void TrigChoiceEventHandler(TrigKey key);

        public const int activityId = 16;

        /// <summary>
        /// Each row pairs HTML label text with a spoken description. Rows are consumed in layout
        /// order, so the layout can hold at most 24 TextViews before the lookup runs past the
        /// array.
        /// </summary>
        public readonly string[,] TRIG_FUNCS = new string[,] 
        { {"sin", "sine"}, {"arcsin", "arc sine"}, {"sin<sup>n</sup>", "sine n"}, {"sinh", "sine h"},
        {"cos", "cosine"}, {"arccos", "arc cosine"}, {"cos<sup>n</sup>", "cosine n"}, {"cosh", "cosine h"},
        {"tan", "tangent"}, {"arctan", "arc tangent"}, {"tan<sup>n</sup>", "tangent n"}, {"tanh", "tangent h"},
        {"sec", "secant"}, {"arcsec", "arc secant"}, {"sec<sup>n</sup>", "secant n"}, {"sech", "secant h"},
        {"csc", "cosecant"}, {"arccsc", "arc cosecant"}, {"csc<sup>n</sup>", "cosecant n"}, {"csch", "cosecant h"},
        {"cot", "cotangent"}, {"arccot", "arc cotangent"}, {"cot<sup>n</sup>", "cotangent n"}, {"coth", "cotangent h"} 
        };
        public event TrigChoiceEventHandler OnTrigChosen;

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
            var customTitle = inflater.Inflate(Resource.Layout.dialog_trig_title, null);

            View dialog = inflater.Inflate(Resource.Layout.dialog_trig, null);
            LinearLayout ll_parent = dialog.FindViewById<LinearLayout>(Resource.Id.trig_func_parent);
            int index = 0;
            // index runs across all rows, so the second row's first TextView takes the entry after
            // the last one in the first row.
            for(int i_children = 0; i_children < ll_parent.ChildCount; i_children++)
            {
                LinearLayout child = ll_parent.GetChildAt(i_children) as LinearLayout;

                for(int i_grand_children = 0; i_grand_children < child.ChildCount; i_grand_children++)
                {
                    TextView grand_child = child.GetChildAt(i_grand_children) as TextView;
                    string func = TRIG_FUNCS[index, 0];

                    // Html.FromHtml renders the sup tags, so power entries show a raised n.
                    grand_child.TextFormatted = Html.FromHtml(func);
                    grand_child.ContentDescription = TRIG_FUNCS[index, 1];

                    // func is declared inside the loop, so each click captures its own label
                    // rather than the last one.
                    grand_child.Click += (a,b) => { this.Insert(func); };

                    index++;
                }
            }
            
            var alert = new global::Android.Support.V7.App.AlertDialog.Builder(Activity);
            alert.SetView(dialog);

            return alert.Create();
        }

        public void Insert(string func)
        {
            // Power entries are three letters followed by the superscript, so "cos<sup>n</sup>"
            // becomes "cos^". "arccos" gives "cos" from Substring(3) and is left unchanged, as is
            // "cos", which gives an empty string.
            if(func.Substring(3) == "<sup>n</sup>")
            {
                func = func.Substring(0, 3);
                func = func + "^";
            }
            
            // The TrigKey always has id "trig", and its name is the label text or its "^" form.
            OnTrigChosen(new TrigKey(){id="trig", name=func});
            this.Dismiss();
        }
    }
}
