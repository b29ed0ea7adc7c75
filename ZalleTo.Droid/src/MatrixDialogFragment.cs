/*
 * A dialog for choosing a matrix size. Two spinners share one adapter of options, and a grid of
 * square views mirrors their values: a square is drawn with the active background when it lies
 * within the chosen size. Changing either spinner, through MatrixItemSelectedListener, or tapping
 * a square calls UpdateGrid, which recolours the existing squares. The insert button reads both
 * spinners, raises OnMatrixChosen with a MatrixKey that takes row from ySpinner and col from
 * xSpinner, and dismisses the dialog. Each MatrixSquareView sizes itself as a square from its
 * row's width and the grid's column count.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace ZalleTo.Droid
{
    public class MatrixDialogFragment : MWDialogFragment
    {
        public const int activityId = 14;
        public delegate void MatrixChoiceEventHandler(MatrixKey key);
        /// <summary>
        /// Insert raises this event without a null check, so it needs a subscriber before the
        /// button is tapped.
        /// </summary>
        public event MatrixChoiceEventHandler OnMatrixChosen;
        /// <summary>
        /// Public because MatrixSquareView reads this spinner's adapter count while measuring.
        /// </summary>
        public Spinner xSpinner;
        public Spinner ySpinner;
        protected LinearLayout grid;
        protected Button insert;
        protected MatrixItemSelectedListener listener;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            listener = new MatrixItemSelectedListener(this);

            var inflator = (LayoutInflater)this.Activity.GetSystemService(Context.LayoutInflaterService);
            var titleView = inflator.Inflate(Resource.Layout.matrix_dialog_title, null);
            var contentView = inflator.Inflate(Resource.Layout.matrix_dialog, null);

            xSpinner = contentView.FindViewById<Spinner>(Resource.Id.SpinnerRows);
            ySpinner = contentView.FindViewById<Spinner>(Resource.Id.SpinnerColumns);
            grid = contentView.FindViewById<LinearLayout>(Resource.Id.grid);
            insert = contentView.FindViewById<Button>(Resource.Id.insert);

            var adapter = ArrayAdapter.CreateFromResource(
                   Context, Resource.Array.matrix_options, Android.Resource.Layout.SimpleSpinnerItem);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

            xSpinner.Adapter = adapter;
            ySpinner.Adapter = adapter;
            // Both spinners start at position 2, the third entry of the options array, before any
            // listener is attached.
            xSpinner.SetSelection(2);
            ySpinner.SetSelection(2);

            xSpinner.OnItemSelectedListener = listener;
            ySpinner.OnItemSelectedListener = listener;

            insert.Click += (a, b) => {
                // Each option's text must parse as an integer; with nothing selected, the null
                // string converts to 0.
                int xValue = Convert.ToInt32(xSpinner.SelectedItem?.ToString());
                int yValue = Convert.ToInt32(ySpinner.SelectedItem?.ToString());
                OnMatrixChosen(new MatrixKey{ id = "matrix", row = yValue, col = xValue });
                    Dismiss();
            };

            BuildGrid();

            var builder = new Android.Support.V7.App.AlertDialog.Builder(this.Activity);
            builder.SetView(contentView);

            return builder.Create();
        }

        protected void BuildGrid()
        {
            (Context as Activity).RunOnUiThread(() =>
            {
                grid.RemoveAllViews();
                var xValue = Convert.ToInt32(xSpinner.SelectedItem?.ToString());
                var yValue = Convert.ToInt32(ySpinner.SelectedItem?.ToString());

                // The grid has Adapter.Count / 2 rows and columns: with 10 options it is 5 by 5,
                // and with 11 options integer division still gives 5.
                for (int _y = 1; _y <= ySpinner.Adapter.Count / 2; _y++)
                {
                    var row = new LinearLayout(Context);
                    row.Orientation = Orientation.Horizontal;
                    var rowParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                    row.LayoutParameters = rowParams;

                    for (int _x = 1; _x <= xSpinner.Adapter.Count / 2; _x++)
                    {
                        // With xValue 3 and yValue 2, the first three squares of rows 1 and 2 are
                        // active and all others are not.
                        var active = _x <= xValue && _y <= yValue;
                        var matrixSquare = new MatrixSquareView(Context, this, active);
                        // Copies are taken so that each click handler keeps its own column and
                        // row. Tapping the square in column 3 of row 2 selects spinner positions 2
                        // and 1.
                        int targetX = _x - 1;
                        int targetY = _y - 1;
                        matrixSquare.Click += (a, b) => {
                            xSpinner.SetSelection(targetX);
                            ySpinner.SetSelection(targetY);
                            UpdateGrid();
                        };
                        row.AddView(matrixSquare);
                    }
                    grid.AddView(row);
                }
            });
        }

        public void UpdateGrid()
        {
            (Context as Activity).RunOnUiThread(() =>
            {
                var xValue = Convert.ToInt32(xSpinner.SelectedItem?.ToString());
                var yValue = Convert.ToInt32(ySpinner.SelectedItem?.ToString());

                // Loop indexes are zero-based, so the comparisons add 1 to match the one-based
                // loops of BuildGrid.
                for (int y = 0; y < grid.ChildCount; y++)
                {
                    var _row = grid.GetChildAt(y) as LinearLayout;
                    for (int x = 0; x < _row.ChildCount; x++)
                    {
                        var square = _row.GetChildAt(x);
                        var resource = (x + 1 <= xValue && y + 1 <= yValue) ? Resource.Drawable.border_profile_active_background : Resource.Drawable.border_profile_background;
                        square.SetBackgroundResource(resource);
                    }
                }
            });
        }
    }


    public class MatrixItemSelectedListener : Java.Lang.Object, AdapterView.IOnItemSelectedListener
    {
        MatrixDialogFragment dialog;
        public MatrixItemSelectedListener(MatrixDialogFragment d)
        {
            dialog = d;
        }
        public void OnItemSelected(AdapterView av, View v, int position, long idk)
        {
            // Either spinner changing leads here, because both share this one listener.
            dialog.UpdateGrid();
        }

        public void OnNothingSelected(AdapterView av)
        {
            //Do Nothing
        }
    }

    public class MatrixSquareView : View
    {
        protected MatrixDialogFragment dialog;

        public MatrixSquareView(Context context) : base(context)
        {
            Init();
        }
        public MatrixSquareView(Context context, Android.Util.IAttributeSet attrs)
            : base(context, attrs)
        {
            Init();
        }
        public MatrixSquareView(Context context, Android.Util.IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Init();
        }
        /// <summary>
        /// BuildGrid uses this constructor. It is the only one that sets dialog, which OnMeasure
        /// reads.
        /// </summary>
        public MatrixSquareView(Context context, MatrixDialogFragment mDialog, bool active) : base(context)
        {
            dialog = mDialog;
            Init(active);
        }

        protected void Init(bool active = false)
        {
            var resource = active ? Resource.Drawable.border_profile_active_background : Resource.Drawable.border_profile_background;
            SetBackgroundResource(resource);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Squares per row, computed the same way as in BuildGrid.
            int total = dialog.xSpinner.Adapter.Count / 2;

            var row = Parent as LinearLayout;
            var grid = row.Parent as LinearLayout;

            int currentX = row.IndexOfChild(this);
            int currentWidth = (Parent as LinearLayout).MeasuredWidth;

            // The gap between squares is 2% of the row width. With a width of 500 and 5 squares,
            // the margin is 10 and each side is (500 - 4 * 10) / 5 = 92.
            int _margin = (int)((float)currentWidth * 0.02f);
            int dimension = (currentWidth - (_margin * (total - 1))) / total;
            SetMeasuredDimension(dimension, dimension);

            // The first column gets no left margin and the first row no top margin, so gaps appear
            // only between squares and the squares fill the row width exactly.
            int leftMargin = (currentX > 0) ? _margin : 0;
            int topMargin = (grid.IndexOfChild(row) > 0) ? _margin : 0;

            var squareParams = LayoutParameters as LinearLayout.LayoutParams;
            squareParams.SetMargins(leftMargin, topMargin, 0, 0);
            LayoutParameters = squareParams;
        }
    }
}
