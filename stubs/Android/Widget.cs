// Stand-in for Mono.Android (the Android platform), not the real thing: widgets and layouts.
// Text views keep their text and raise the text-change callbacks; adapter views ask their adapter for rows
// (headers, rows, footers; groups and children) and turn a tapped row into ItemClick/ChildClick;
// PopupWindow is recorded in Device for the host to show.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Widget
{
	public enum Orientation { Horizontal = 0, Vertical = 1 }
	public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }

	public enum LayoutRules
	{
		LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7, AlignBottom = 8,
		AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15
	}

	public partial class TextView : View
	{
		string text = "";
		public TextView(Context context) : base(context) { }
		/// <summary>
		/// The attribute set and default style are ignored here, so the view starts with default
		/// values, unlike Android, which applies both when inflating.
		/// </summary>
		public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context) { }
		public TextView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged, TextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		public virtual string Text
		{
			get => text;
			// Only the before-change and on-change callbacks run here. Android's setText also
			// calls afterTextChanged on each TextWatcher, and this stub has no event for that.
			set {
				var old = text;
				var now = value ?? "";
				var sequence = new CharSequence(now);
				BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(new CharSequence(old), 0, old.Length, now.Length));
				text = now;
				TextChanged?.Invoke(this, new TextChangedEventArgs(sequence, 0, old.Length, now.Length));
				OnTextChanged(sequence, 0, old.Length, now.Length);
			}
		}

		public virtual ICharSequence TextFormatted { get => new CharSequence(text); set => Text = value?.ToString(); }
		public virtual string Hint { get; set; }
		public virtual string Error { get; set; }
		public virtual GravityFlags Gravity { get; set; }
		public virtual Typeface Typeface { get; set; }
		public virtual InputTypes InputType { get; set; }
		public virtual ImeAction ImeOptions { get; set; }
		public virtual MatchOptions AutoLinkMask { get; set; }
		public virtual PaintFlags PaintFlags { get; set; }
		public virtual TextUtils.TruncateAt Ellipsize { get; set; }
		public virtual IMovementMethod MovementMethod { get; set; }
		public virtual ITransformationMethod TransformationMethod { get; set; }
		public virtual int CompoundDrawablePadding { get; set; }
		public virtual float TextSize { get; private set; } = 14;
		public virtual int SelectionStart { get; private set; }
		public virtual int SelectionEnd { get; private set; }

		protected virtual void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter) { }
		protected virtual void OnSelectionChanged(int selStart, int selEnd) { }

		internal void Select(int start, int stop)
		{
			SelectionStart = start; SelectionEnd = stop;
			OnSelectionChanged(start, stop);
		}

		/// <summary>What the keyboard's action key does (the host's "enter").</summary>
		public bool OnEditorAction(ImeAction actionCode)
		{
			if (EditorAction == null) return false;
			var args = new EditorActionEventArgs(true, actionCode, null);
			EditorAction(this, args);
			return args.Handled;
		}

		public virtual void Append(string text) { Text = this.text + text; }
		/// <summary>
		/// SetTextColor and the line, size, shadow, filter, scroller and compound-drawable setters
		/// below keep nothing in this stub, while Android applies each to the view; for example,
		/// filters set here never limit typed text.
		/// </summary>
		public virtual void SetTextColor(Color color) { }
		/// <summary>
		/// The size is stored as given and the unit is ignored, unlike Android, which converts it
		/// to pixels; so TextSize reads back 18 after SetTextSize(Dip, 18) on any screen density.
		/// </summary>
		public virtual void SetTextSize(ComplexUnitType unit, float size) { TextSize = size; }
		public virtual void SetSingleLine() { }
		public virtual void SetSingleLine(bool singleLine) { }
		public virtual void SetLines(int lines) { }
		public virtual void SetMaxLines(int maxlines) { }
		public virtual void SetHeight(int pixels) { }
		public virtual void SetWidth(int pixels) { }
		public virtual void SetMinHeight(int minHeight) { }
		public virtual void SetShadowLayer(float radius, float dx, float dy, Color color) { }
		public virtual void SetFilters(IInputFilter[] filters) { }
		public virtual void SetScroller(Scroller s) { }
		public virtual void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
		public virtual void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }

		public partial class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
			public bool Handled { get; set; }
			public ImeAction ActionId { get; }
			public KeyEvent Event { get; }
		}
	}

	public partial class Button : TextView
	{
		public Button(Context context) : base(context) { }
		public Button(Context context, IAttributeSet attrs, int defStyle) : base(context) { }
		public Button(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
	}

	public partial interface ICheckable : IJavaObject
	{
		bool Checked { get; set; }
		void Toggle();
	}

	public abstract partial class CompoundButton : Button, ICheckable
	{
		bool isChecked;
		protected CompoundButton(Context context) : base(context) { }

		public virtual bool Checked
		{
			get => isChecked;
			// A real change of state raises no checked-change event here, unlike Android, which
			// notifies its checked-change listener on each change.
			set {
				if (isChecked == value) return;
				isChecked = value;
			}
		}

		public virtual void Toggle() { Checked = !Checked; }
		public override bool PerformClick() { Toggle(); base.PerformClick(); return true; }
		public override bool OnTouchEvent(MotionEvent e) { if (Enabled && e.Action == MotionEventActions.Up) PerformClick(); return true; }
	}

	public partial class ToggleButton : CompoundButton
	{
		public ToggleButton(Context context) : base(context) { }
		public virtual string TextOn { get; set; }
		public virtual string TextOff { get; set; }
		public override bool Checked { get => base.Checked; set { base.Checked = value; var t = value ? TextOn : TextOff; if (t != null) Text = t; } }
	}

	public partial class CheckedTextView : TextView, ICheckable
	{
		public CheckedTextView(Context context) : base(context) { }
		public virtual bool Checked { get; set; }
		public virtual void Toggle() { Checked = !Checked; }
		public virtual void SetCheckMarkDrawable(Drawable d) { }
		public virtual void SetCheckMarkDrawable(int resid) { }
	}

	public partial class EditText : TextView
	{
		public EditText(Context context) : base(context) { Focusable = FocusableInTouchMode = true; }
		public EditText(Context context, IAttributeSet attrs, int defStyle) : this(context) { }
		public EditText(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { Focusable = FocusableInTouchMode = true; }
		public virtual void SetSelection(int index) { Select(index, index); }
		public virtual void SetSelection(int start, int stop) { Select(start, stop); }

		public override bool OnTouchEvent(MotionEvent e)
		{
			if (Enabled && e.Action == MotionEventActions.Up) { RequestFocus(); PerformClick(); }
			return true;
		}
	}

	public partial class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
		public virtual Drawable Drawable { get; private set; }
		public virtual void SetImageBitmap(Bitmap bm) { Drawable = bm == null ? null : new BitmapDrawable(bm); }
		public virtual void SetImageResource(int resId) { Drawable = resId == 0 ? null : new ResourceDrawable(resId); }
		public virtual void SetScaleType(ScaleType scaleType) { }

		public sealed partial class ScaleType : Java.Lang.Object
		{
			public static readonly ScaleType Center = new ScaleType(), CenterCrop = new ScaleType(), CenterInside = new ScaleType(), FitCenter = new ScaleType(), FitXy = new ScaleType(), Matrix = new ScaleType();
		}
	}

	public partial class ImageButton : ImageView { public ImageButton(Context context) : base(context) { Clickable = true; } }

	public partial class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs, int defStyle) : base(context) { }
		public virtual bool Indeterminate { get; set; }
		public virtual int Max { get; set; } = 100;
		/// <summary>
		/// Progress is stored without limits here, unlike Android, which clamps it to the range 0
		/// through Max; so setting 150 with Max 100 reads back 150.
		/// </summary>
		public virtual int Progress { get; set; }
		public virtual int SecondaryProgress { get; set; }
		public virtual Drawable ProgressDrawable { get; set; }
	}

	public abstract partial class AbsSeekBar : ProgressBar
	{
		protected AbsSeekBar(Context context) : base(context) { }
		protected AbsSeekBar(Context context, IAttributeSet attrs, int defStyle) : base(context) { }
		public virtual Drawable Thumb { get; set; }
	}

	public partial class RatingBar : AbsSeekBar
	{
		float rating;
		public RatingBar(Context context) : base(context) { }
		public RatingBar(Context context, IAttributeSet attrs, int defStyle) : base(context) { }
		public event EventHandler<RatingBarChangeEventArgs> RatingBarChange;
		public virtual int NumStars { get; set; } = 5;
		public virtual float StepSize { get; set; } = 0.5f;
		public virtual bool IsIndicator { get; set; }
		/// <summary>
		/// The rating is stored as given, unlike Android, which clamps it to NumStars and rounds it
		/// to StepSize; 3.3 with a step of 0.5 reads back 3.3 here but 3.5 on Android.
		/// </summary>
		public virtual float Rating { get => rating; set => SetRating(value, false); }
		public bool HasChangeListener => RatingBarChange != null;

		/// <summary>What a touch on the stars does (the host types a number into the bar).</summary>
		public void SetRating(float value, bool fromUser)
		{
			rating = value;
			RatingBarChange?.Invoke(this, new RatingBarChangeEventArgs(this, value, fromUser));
		}

		public partial class RatingBarChangeEventArgs : EventArgs
		{
			public RatingBarChangeEventArgs(RatingBar ratingBar, float rating, bool fromUser) { RatingBar = ratingBar; Rating = rating; FromUser = fromUser; }
			public RatingBar RatingBar { get; }
			public float Rating { get; }
			public bool FromUser { get; }
		}
	}

	public partial class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
		public virtual Orientation Orientation { get; set; }
		public virtual void SetGravity(GravityFlags gravity) { }
		public virtual void SetHorizontalGravity(GravityFlags gravity) { }
		public virtual void SetVerticalGravity(GravityFlags gravity) { }
		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) { return p is LayoutParams; }
		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) { return new LayoutParams(p); }
		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() { return Orientation == Orientation.Vertical ? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent) : new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); }

		public new partial class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
			public float Weight { get; set; }
		}
	}

	public partial class TableLayout : LinearLayout
	{
		public TableLayout(Context context) : base(context) { Orientation = Orientation.Vertical; }
	}

	public partial class TableRow : LinearLayout
	{
		public TableRow(Context context) : base(context) { }
		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) { return p is LayoutParams; }
		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) { return new LayoutParams(p); }
		/// <summary>
		/// Default children of a row get wrap-content width and height here, unlike Android, whose
		/// TableRow default is match-parent width and wrap-content height.
		/// </summary>
		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); }

		public new partial class LayoutParams : LinearLayout.LayoutParams
		{
			public LayoutParams() : base(MatchParent, WrapContent) { }
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public int Span { get; set; } = 1;
		}
	}

	public partial class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
		public virtual Drawable Foreground { get; set; }
		public virtual void SetForegroundGravity(GravityFlags foregroundGravity) { }
		/// <summary>
		/// Layout places no children here, unlike Android, where FrameLayout positions each child
		/// by its gravity and margins.
		/// </summary>
		protected override void OnLayout(bool changed, int left, int top, int right, int bottom) { }
		protected override bool ChildrenOverlap => true;
		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) { return p is LayoutParams; }
		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) { return new LayoutParams(p); }
		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent); }

		public new partial class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
		}
	}

	public partial class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public virtual bool FillViewport { get; set; }
	}

	public partial class HorizontalScrollView : FrameLayout
	{
		public HorizontalScrollView(Context context) : base(context) { }
		public HorizontalScrollView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
	}

	public partial class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p) { return p is LayoutParams; }
		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) { return new LayoutParams(p); }
		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); }
		public virtual void SetGravity(GravityFlags gravity) { }

		public new partial class LayoutParams : MarginLayoutParams
		{
			readonly Dictionary<LayoutRules, int> rules = new Dictionary<LayoutRules, int>();
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
			public virtual bool AlignWithParent { get; set; }
			public virtual void AddRule(LayoutRules verb) { rules[verb] = -1; }
			public virtual void AddRule(LayoutRules verb, int anchor) { rules[verb] = anchor; }
		}
	}

	public partial class Scroller : Java.Lang.Object { public Scroller(Context context) { } }

	// ---- adapters ----

	public partial interface IAdapter : IJavaObject
	{
		int Count { get; }
		bool HasStableIds { get; }
		bool IsEmpty { get; }
		int ViewTypeCount { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		int GetItemViewType(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public partial interface IListAdapter : IAdapter
	{
		bool AreAllItemsEnabled();
		bool IsEnabled(int position);
	}

	public partial interface IExpandableListAdapter : IJavaObject
	{
		int GroupCount { get; }
		bool HasStableIds { get; }
		bool IsEmpty { get; }
		bool AreAllItemsEnabled();
		Java.Lang.Object GetChild(int groupPosition, int childPosition);
		long GetChildId(int groupPosition, int childPosition);
		View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		int GetChildrenCount(int groupPosition);
		long GetCombinedChildId(long groupId, long childId);
		long GetCombinedGroupId(long groupId);
		Java.Lang.Object GetGroup(int groupPosition);
		long GetGroupId(int groupPosition);
		View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		bool IsChildSelectable(int groupPosition, int childPosition);
		void OnGroupCollapsed(int groupPosition);
		void OnGroupExpanded(int groupPosition);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		readonly DataSetObservable observable = new DataSetObservable();
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual bool HasStableIds => false;
		public virtual bool IsEmpty => Count == 0;
		public virtual int ViewTypeCount => 1;
		public virtual int GetItemViewType(int position) { return 0; }
		public virtual bool AreAllItemsEnabled() { return true; }
		public virtual bool IsEnabled(int position) { return true; }
		public virtual void RegisterDataSetObserver(DataSetObserver observer) { observable.RegisterObserver(observer); }
		public virtual void UnregisterDataSetObserver(DataSetObserver observer) { observable.UnregisterObserver(observer); }
		public virtual void NotifyDataSetChanged() { observable.NotifyChanged(); }
	}

	public abstract partial class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
		public override Java.Lang.Object GetItem(int position) { return null; }
	}

	// ---- adapter views ----

	public abstract partial class AdapterView : ViewGroup
	{
		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

		public event EventHandler<ItemClickEventArgs> ItemClick;
		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		public virtual int SelectedItemPosition { get; protected set; } = -1;

		public virtual bool PerformItemClick(View view, int position, long id)
		{
			if (ItemClick == null) return false;
			ItemClick(this, new ItemClickEventArgs(this, view, position, id));
			return true;
		}

		public virtual void SetSelection(int position)
		{
			SelectedItemPosition = position;
			ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, position));
		}

		/// <summary>The position of a row shown by this view, or -1 when the view is not one of its rows.</summary>
		public virtual int GetPositionForView(View view) { return -1; }

		/// <summary>Whether a tap on the row is an item click (not for unselectable headers or disabled items).</summary>
		public virtual bool IsSelectableRow(View row) { return GetPositionForView(row) >= 0; }

		public override bool OnTouchEvent(MotionEvent e)
		{
			var row = Enumerable.Range(0, ChildCount).Select(GetChildAt).FirstOrDefault(c => Contains(c, TouchTarget));
			if (row == null || !Enabled) return base.OnTouchEvent(e);
			if (e.Action == MotionEventActions.Up) OnRowTapped(row);
			return true;
		}

		protected virtual void OnRowTapped(View row)
		{
			int position = GetPositionForView(row);
			// The position doubles as the row id here, unlike Android, which passes the adapter's
			// item id for that position.
			if (IsSelectableRow(row)) PerformItemClick(row, position, position);
		}

		public partial class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public partial class ItemSelectedEventArgs : ItemClickEventArgs
		{
			public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
		}
	}

	public abstract partial class AdapterView<T> : AdapterView where T : IAdapter
	{
		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
		public abstract T Adapter { get; set; }
	}

	/// <summary>Rows are fetched from the adapter on the UI queue after the adapter is set or reports a change.</summary>
	public abstract partial class AbsListView : AdapterView<IListAdapter>
	{
		IListAdapter adapter;
		readonly Observer observer;
		bool refreshPosted;
		protected readonly List<View> Headers = new List<View>(), Footers = new List<View>();
		protected readonly List<View> Rows = new List<View>();

		protected AbsListView(Context context) : base(context) { observer = new Observer(this); }

		sealed class Observer : DataSetObserver
		{
			readonly AbsListView owner;
			public Observer(AbsListView owner) { this.owner = owner; }
			public override void OnChanged() { owner.PostRefresh(); }
		}

		public virtual ChoiceMode ChoiceMode { get; set; }
		public virtual Color CacheColorHint { get; set; }
		public virtual Drawable Selector { get; set; }
		public virtual int CheckedItemPosition { get; private set; } = -1;

		public override IListAdapter Adapter
		{
			get => adapter;
			set {
				adapter?.UnregisterDataSetObserver(observer);
				adapter = value;
				adapter?.RegisterDataSetObserver(observer);
				PostRefresh();
			}
		}

		protected DataSetObserver ChangeObserver => observer;

		internal void PostRefresh()
		{
			if (refreshPosted) return;
			refreshPosted = true;
			Looper.Enqueue(() => { refreshPosted = false; Refresh(); }, 0);
		}

		/// <summary>Replaces the shown rows with headers, the adapter's rows and footers.</summary>
		protected virtual void Refresh()
		{
			var next = Headers.Concat(CreateRows()).Concat(Footers).ToList();
			foreach (var row in Rows.Where(r => !next.Contains(r)).ToList()) RemoveView(row);
			foreach (var row in next)
				if (row.Parent != this) {
					(row.Parent as ViewGroup)?.RemoveView(row);
					AddView(row);
				}
			Rows.Clear();
			Rows.AddRange(next);
			ReorderChildren(next);
			UpdateChecked();
		}

		protected virtual IEnumerable<View> CreateRows()
		{
			var list = new List<View>();
			if (adapter == null) return list;
			// Every row is built up front and convertView is always null, unlike Android, which
			// builds only the visible rows and hands scrapped views back for reuse.
			for (int i = 0; i < adapter.Count; i++) list.Add(adapter.GetView(i, null, this));
			return list;
		}

		public override int GetPositionForView(View view) { return Rows.IndexOf(view); }
		protected readonly HashSet<View> Unselectable = new HashSet<View>();

		public override bool IsSelectableRow(View row)
		{
			int position = Rows.IndexOf(row) - Headers.Count;
			if (position < -Headers.Count || Unselectable.Contains(row)) return false;
			return position < 0 || adapter == null || position >= adapter.Count || adapter.IsEnabled(position);
		}

		public virtual void SetItemChecked(int position, bool value)
		{
			if (value) CheckedItemPosition = position;
			else if (CheckedItemPosition == position) CheckedItemPosition = -1;
			UpdateChecked();
		}

		void UpdateChecked()
		{
			if (ChoiceMode != ChoiceMode.Single) return;
			for (int i = 0; i < Rows.Count; i++)
				if (Rows[i] is ICheckable c) c.Checked = i == CheckedItemPosition;
		}

		public override bool PerformItemClick(View view, int position, long id)
		{
			if (ChoiceMode == ChoiceMode.Single) SetItemChecked(position, true);
			return base.PerformItemClick(view, position, id);
		}

		public override void SetSelection(int position) { SelectedItemPosition = position; }
		/// <summary>
		/// Both scroll calls do nothing here, while Android scrolls the list.
		/// </summary>
		public virtual void SmoothScrollBy(int distance, int duration) { }
		public virtual void SmoothScrollToPosition(int position) { }
	}

	public partial class ListView : AbsListView
	{
		public ListView(Context context) : base(context) { }
		public virtual Drawable Divider { get; set; }
		public virtual int DividerHeight { get; set; }
		public virtual int HeaderViewsCount => Headers.Count;

		public virtual void AddHeaderView(View v, Java.Lang.Object data, bool isSelectable) { Headers.Add(v); if (!isSelectable) Unselectable.Add(v); PostRefresh(); }
		public virtual void AddHeaderView(View v) { AddHeaderView(v, null, true); }
		public virtual void AddFooterView(View v, Java.Lang.Object data, bool isSelectable) { Footers.Add(v); if (!isSelectable) Unselectable.Add(v); PostRefresh(); }
		public virtual void AddFooterView(View v) { AddFooterView(v, null, true); }
		public virtual void SetHeaderDividersEnabled(bool headerDividersEnabled) { }
	}

	public partial class GridView : AbsListView
	{
		public GridView(Context context) : base(context) { }
		public virtual int NumColumns { get; set; }
		public virtual void SetColumnWidth(int columnWidth) { }
		public virtual void SetGravity(GravityFlags gravity) { }
	}

	public partial class ExpandableListView : ListView
	{
		IExpandableListAdapter expandable;
		readonly HashSet<int> expanded = new HashSet<int>();
		readonly Dictionary<View, (int Group, int Child)> positions = new Dictionary<View, (int, int)>();

		public ExpandableListView(Context context) : base(context) { }

		public event EventHandler<ChildClickEventArgs> ChildClick;

		public IExpandableListAdapter ExpandableListAdapter => expandable;

		public virtual void SetAdapter(IExpandableListAdapter adapter)
		{
			expandable?.UnregisterDataSetObserver(ChangeObserver);
			expandable = adapter;
			expandable?.RegisterDataSetObserver(ChangeObserver);
			expanded.Clear();
			PostRefresh();
		}

		public virtual void SetGroupIndicator(Drawable groupIndicator) { }

		public virtual bool ExpandGroup(int groupPosition)
		{
			if (!expanded.Add(groupPosition)) return false;
			expandable?.OnGroupExpanded(groupPosition);
			PostRefresh();
			return true;
		}

		public virtual bool CollapseGroup(int groupPosition)
		{
			if (!expanded.Remove(groupPosition)) return false;
			expandable?.OnGroupCollapsed(groupPosition);
			PostRefresh();
			return true;
		}

		protected override IEnumerable<View> CreateRows()
		{
			positions.Clear();
			var list = new List<View>();
			if (expandable == null) return list;
			for (int g = 0; g < expandable.GroupCount; g++) {
				bool open = expanded.Contains(g);
				var groupView = expandable.GetGroupView(g, open, null, this);
				positions[groupView] = (g, -1);
				list.Add(groupView);
				if (!open) continue;
				int count = expandable.GetChildrenCount(g);
				for (int c = 0; c < count; c++) {
					var childView = expandable.GetChildView(g, c, c == count - 1, null, this);
					positions[childView] = (g, c);
					list.Add(childView);
				}
			}
			return list;
		}

		public override bool IsSelectableRow(View row) { return positions.ContainsKey(row) || base.IsSelectableRow(row); }

		protected override void OnRowTapped(View row)
		{
			if (!positions.TryGetValue(row, out var p)) { base.OnRowTapped(row); return; }
			if (p.Child >= 0) {
				if (!expandable.IsChildSelectable(p.Group, p.Child)) return;
				ChildClick?.Invoke(this, new ChildClickEventArgs(true, this, row, p.Group, p.Child, expandable.GetChildId(p.Group, p.Child)));
				return;
			}
			// A group tap toggles at once here; Android first offers the tap to its group-click
			// listener, which can consume it and stop the toggle.
			if (expanded.Contains(p.Group)) CollapseGroup(p.Group); else ExpandGroup(p.Group);
		}

		public partial class ChildClickEventArgs : EventArgs
		{
			public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
			{ Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id; }
			public bool Handled { get; set; }
			public ExpandableListView Parent { get; }
			public View ClickedView { get; }
			public int GroupPosition { get; }
			public int ChildPosition { get; }
			public long Id { get; }
		}
	}

	// ---- windows over the screen ----

	/// <summary>A popup: shown ones are in Device.Windows until dismissed.</summary>
	public partial class PopupWindow : Java.Lang.Object
	{
		readonly PhoneWindow window = new PhoneWindow();
		View content;

		public PopupWindow(View contentView, int width, int height) : this(contentView, width, height, false) { }
		public PopupWindow(View contentView, int width, int height, bool focusable) { content = contentView; Width = width; Height = height; Focusable = focusable; }

		public event EventHandler DismissEvent;
		public View ContentView { get => content; set => content = value; }
		public virtual bool Focusable { get; set; }
		public virtual bool Touchable { get; set; } = true;
		public virtual bool OutsideTouchable { get; set; }
		public virtual bool IsShowing { get; private set; }
		public virtual int Width { get; set; }
		public virtual int Height { get; set; }
		public virtual void SetBackgroundDrawable(Drawable background) { }

		/// <summary>
		/// Parent, gravity and offsets are ignored; the popup is only recorded in Device.Windows,
		/// while Android places it at that spot over the parent's window.
		/// </summary>
		public virtual void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) { Show(); }

		void Show()
		{
			if (IsShowing) return;
			IsShowing = true;
			window.SetContent(content);
			lock (Device.Windows) Device.Windows.Add(this);
		}

		public virtual void Update(int width, int height) { Width = width; Height = height; }

		/// <summary>A touch outside the popup: it is modal, and closes when outside touches or focus are allowed.</summary>
		public void TouchOutside() { if (OutsideTouchable || Focusable) Dismiss(); }

		public virtual void Dismiss()
		{
			if (!IsShowing) return;
			IsShowing = false;
			lock (Device.Windows) Device.Windows.Remove(this);
			window.Detach();
			DismissEvent?.Invoke(this, EventArgs.Empty);
		}
	}
}
