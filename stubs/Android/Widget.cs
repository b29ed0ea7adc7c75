// Stand-in of the Android host: Android.Widget (text views, buttons, layouts, adapter views whose item views are
// built from the adapter, toasts recorded for the host) and Android.Database's DataSetObserver.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum ToastLength { Short = 0, Long = 1 }

    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// The defStyleAttr and defStyleRes arguments of these constructors are ignored in this
        /// stub, unlike Android, which applies the styles they name.
        /// </summary>
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        /// <summary>Setting the text raises TextChanged and AfterTextChanged, as a TextWatcher sees it.</summary>
        public string Text
        {
            get { return text; }
            set
            {
                var old = text;
                text = value ?? "";
                // Only TextChanged and AfterTextChanged are raised here; Android's TextWatcher is
                // also told before the change, and this stub has no such event.
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, old.Length, text.Length));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new Editable(text)));
            }
        }

        public virtual ICharSequence TextFormatted { get { return new Java.Lang.String(text); } set { Text = value?.ToString(); } }
        public string Hint { get; set; }
        public virtual Typeface Typeface { get; set; }
        public virtual float TextSize { get; set; }
        public virtual GravityFlags Gravity { get; set; }
        public virtual Color CurrentTextColor { get; private set; }

        public virtual void SetText(string value, BufferType type) { Text = value; }
        /// <summary>
        /// The style argument is ignored in this stub; Android applies it to the typeface, for
        /// example by making it bold or italic.
        /// </summary>
        public virtual void SetTypeface(Typeface tf, [GeneratedEnum] TypefaceStyle style) { Typeface = tf; }
        public virtual void SetTextColor(Color color) { CurrentTextColor = color; }
        /// <summary>
        /// The unit is ignored in this stub, so TextSize reads back the number as given; Android
        /// converts the size to pixels, and its getter returns pixels.
        /// </summary>
        public virtual void SetTextSize(ComplexUnitType unit, float size) { TextSize = size; }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public override bool OnCheckIsTextEditor() { return true; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
    }

    public abstract class CompoundButton : Button
    {
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual bool Checked { get; set; }
        public virtual void Toggle() { Checked = !Checked; }

        /// <summary>A click toggles it before the click handlers run.</summary>
        public override bool PerformClick() { Toggle(); base.PerformClick(); return true; }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>
    /// Here Toggle flips a radio button both ways, so a click unchecks a checked one, and checking
    /// one leaves the others in its RadioGroup as they are. On Android, a click never unchecks a
    /// radio button, and the group keeps only one button checked.
    /// </summary>
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        public virtual int ImageResource { get; private set; }
        public virtual void SetImageResource(int resId) { ImageResource = resId; }
        /// <summary>
        /// The body is empty in this stub: the bitmap is neither shown nor kept, unlike Android's
        /// ImageView, which displays it.
        /// </summary>
        public virtual void SetImageBitmap(Bitmap bm) { }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public virtual int Progress { get; set; }
        public virtual bool Indeterminate { get; set; }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }

        internal override ViewGroup.LayoutParams MakeLayoutParams(int width, int height) { return new LayoutParams(width, height); }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }

        public virtual Orientation Orientation { get; set; }

        internal override ViewGroup.LayoutParams MakeLayoutParams(int width, int height) { return new LayoutParams(width, height); }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }

        internal override ViewGroup.LayoutParams MakeLayoutParams(int width, int height) { return new LayoutParams(width, height); }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            /// <summary>
            /// Both AddRule overloads do nothing in this stub; Android's
            /// RelativeLayout.LayoutParams records each rule and positions the child by it.
            /// </summary>
            public virtual void AddRule(LayoutRules verb) { }
            public virtual void AddRule(LayoutRules verb, int subject) { }
        }
    }

    public enum LayoutRules { LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15 }

    public class GridLayout : ViewGroup
    {
        public GridLayout(Context context) : base(context) { }
        public GridLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public virtual int ColumnCount { get; set; }
        public virtual int RowCount { get; set; }
    }

    public class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context) { }
        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AbsoluteLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    }

    public class Toast : Java.Lang.Object
    {
        Toast(string text, ToastLength duration) { Text = text; Duration = duration; }

        public string Text { get; }
        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, [GeneratedEnum] ToastLength duration) { return new Toast(text, duration); }
        public static Toast MakeText(Context context, int resId, [GeneratedEnum] ToastLength duration) { return new Toast(context.Resources.GetString(resId), duration); }

        /// <summary>Recorded for the host's screen.</summary>
        public virtual void Show() { AndroidHost.Record("toast", Text); }
    }

    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter { }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> observers = new List<DataSetObserver>();

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) { return GetView(position, convertView, parent); }
        public virtual bool IsEmpty { get { return Count == 0; } }

        public virtual void RegisterDataSetObserver(DataSetObserver observer) { observers.Add(observer); }
        public virtual void UnregisterDataSetObserver(DataSetObserver observer) { observers.Remove(observer); }
        public virtual void NotifyDataSetChanged() { foreach (var o in observers.ToList()) o.OnChanged(); }
    }

    public class ArrayAdapter : BaseAdapter
    {
        internal readonly List<object> items;
        readonly Context context;
        readonly int resource;
        int dropDownResource;

        public ArrayAdapter(Context context, int resource) : this(context, resource, new List<object>()) { }

        internal ArrayAdapter(Context context, int resource, IEnumerable<object> objects)
        {
            this.context = context;
            this.resource = resource;
            dropDownResource = resource;
            items = objects.ToList();
        }

        public virtual Context Context { get { return context; } }
        public override int Count { get { return items.Count; } }
        public override Java.Lang.Object GetItem(int position) { return Wrap(items[position]); }
        public override long GetItemId(int position) { return position; }

        internal static Java.Lang.Object Wrap(object item)
        {
            return item as Java.Lang.Object ?? (item is string s ? new Java.Lang.String(s) : new Boxed(item));
        }

        /// <summary>The item's text in the resource's layout (its TextView, or the one with id android:text1).</summary>
        public override View GetView(int position, View convertView, ViewGroup parent) { return Make(position, resource, parent); }
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) { return Make(position, dropDownResource, parent); }

        /// <summary>
        /// A new view is inflated on every call, and convertView is never reused as Android's
        /// ArrayAdapter reuses it.
        /// </summary>
        View Make(int position, int layout, ViewGroup parent)
        {
            var view = LayoutInflater.From(context).Inflate(layout, parent, false);
            // A layout with no TextView, neither at its root nor with id text1, is returned
            // without text here; Android's ArrayAdapter throws an IllegalStateException in that
            // case.
            var text = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1);
            if (text != null) text.Text = items[position]?.ToString();
            return view;
        }

        public virtual void SetDropDownViewResource(int resource) { dropDownResource = resource; }
        public virtual void Clear() { items.Clear(); NotifyDataSetChanged(); }

        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId)
        {
            return new ArrayAdapter(context, textViewResId, context.Resources.GetStringArray(textArrayResId));
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId) { }
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, objects.Cast<object>()) { }
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, objects.Cast<object>()) { }

        public new T GetItem(int position) { return (T)items[position]; }
        public virtual void Add(T item) { items.Add(item); NotifyDataSetChanged(); }
        public virtual void AddAll(ICollection<T> collection) { items.AddRange(collection.Cast<object>()); NotifyDataSetChanged(); }
    }

    /// <summary>Holds one item view per adapter position, rebuilt when the adapter's data changes.</summary>
    public abstract class AdapterView : ViewGroup
    {
        Observer observer;
        internal int selectedPosition = -1;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        public virtual IOnItemClickListener OnItemClickListener { get; set; }
        public virtual IOnItemSelectedListener OnItemSelectedListener { get; set; }

        internal abstract IAdapter RawAdapter { get; }
        public virtual int SelectedItemPosition { get { return selectedPosition; } }
        public virtual Java.Lang.Object SelectedItem { get { return selectedPosition < 0 ? null : GetItemAtPosition(selectedPosition); } }

        public virtual Java.Lang.Object GetItemAtPosition(int position)
        {
            var a = RawAdapter;
            return a == null || position < 0 || position >= a.Count ? null : a.GetItem(position);
        }

        public abstract void SetSelection(int position);

        internal void AdapterChanged(IAdapter oldAdapter, IAdapter newAdapter)
        {
            if (observer != null) oldAdapter?.UnregisterDataSetObserver(observer);
            observer = new Observer(this);
            newAdapter?.RegisterDataSetObserver(observer);
            Refresh();
        }

        internal virtual void Refresh()
        {
            RemoveAllViews();
            var a = RawAdapter;
            if (a == null) return;
            for (int i = 0; i < a.Count; i++) AddView(a.GetView(i, null, this));
        }

        /// <summary>The position of the item view that holds the view, or -1.</summary>
        internal int PositionOf(View view)
        {
            for (View v = view; v != null; v = v.parent)
                if (v.parent == this) return IndexOfChild(v);
            return -1;
        }

        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (OnItemClickListener == null && ItemClick == null) return false;
            OnItemClickListener?.OnItemClick(this, view, position, id);
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        internal void FireSelected()
        {
            int position = selectedPosition;
            if (position < 0)
            {
                OnItemSelectedListener?.OnNothingSelected(this);
                NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
                return;
            }
            var view = GetChildAt(position);
            // The position is passed as the id; Android passes the adapter's item id for that
            // position, which for ArrayAdapter is also the position.
            OnItemSelectedListener?.OnItemSelected(this, view, position, position);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, position));
        }

        class Observer : DataSetObserver
        {
            readonly AdapterView owner;
            public Observer(AdapterView owner) { this.owner = owner; }
            public override void OnChanged() { owner.Refresh(); }
        }

        public interface IOnItemClickListener : IJavaObject
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public interface IOnItemSelectedListener : IJavaObject
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        T adapter;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual T Adapter
        {
            get { return adapter; }
            set { var old = adapter; adapter = value; AdapterChanged(old, value); }
        }

        internal override IAdapter RawAdapter { get { return adapter; } }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override IListAdapter Adapter { get { return base.Adapter; } set { base.Adapter = value; } }
        public override void SetSelection(int position) { selectedPosition = position; }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A spinner: selecting a position (SetSelection, or the host tapping an option) raises OnItemSelected on the UI queue.</summary>
    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override ISpinnerAdapter Adapter
        {
            get { return base.Adapter; }
            set
            {
                base.Adapter = value;
                selectedPosition = -1;
                SetSelection(value != null && value.Count > 0 ? 0 : -1);
            }
        }

        public override void SetSelection(int position)
        {
            if (position == selectedPosition) return;
            selectedPosition = position;
            AndroidHost.Post(FireSelected);
        }

        /// <summary>
        /// Every position's drop-down view becomes a child; Android's spinner shows only the
        /// selected item's GetView and builds drop-down views in its popup.
        /// </summary>
        internal override void Refresh()
        {
            RemoveAllViews();
            var a = Adapter;
            if (a == null) return;
            for (int i = 0; i < a.Count; i++) AddView(a.GetDropDownView(i, null, this));
        }

        public override bool PerformItemClick(View view, int position, long id) { SetSelection(position); return true; }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    }
}
