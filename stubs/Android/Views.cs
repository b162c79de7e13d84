// Stand-in for Mono.Android (the Android platform), not the real thing: View, ViewGroup, Window, touch,
// animations and the input method. Headless: views keep their properties and children, attach to a window
// (OnAttachedToWindow/OnDetachedFromWindow), and receive the host's taps through the usual touch dispatch.
// There is no drawing or measuring; every view reports the display's size.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, FillHorizontal = 7, CenterVertical = 16, Center = 17,
		Top = 48, Bottom = 80, FillVertical = 112, Fill = 119, ClipVertical = 128, ClipHorizontal = 8,
		Start = 8388611, End = 8388613
	}

	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
	public enum ScrollbarStyles { InsideOverlay = 0, InsideInset = 0x1000000, OutsideOverlay = 0x2000000, OutsideInset = 0x3000000 }
	public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4 }
	[Flags] public enum WindowManagerFlags { NotFocusable = 8, AltFocusableIm = 0x20000, KeepScreenOn = 128, Fullscreen = 1024 }

	public partial interface IViewParent : IJavaObject
	{
		void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
	}

	public partial interface IWindowManager : IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	sealed partial class WindowManager : Java.Lang.Object, IWindowManager
	{
		public Display DefaultDisplay { get; } = new Display();
	}

	public partial class Display : Java.Lang.Object
	{
		public const int WidthPixels = 720, HeightPixels = 1280;
		public int Width => WidthPixels;
		public int Height => HeightPixels;
		/// <summary>
		/// Leaves outMetrics unchanged, where Android fills it with the display's size and density.
		/// </summary>
		public void GetMetrics(DisplayMetrics outMetrics) { }
		public void GetSize(Point outSize) { outSize.X = WidthPixels; outSize.Y = HeightPixels; }
	}

	public partial class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper() { }
		/// <summary>
		/// Ignores both the base context and the theme.
		/// </summary>
		public ContextThemeWrapper(Context baseContext, int themeResId) { }
	}

	public abstract partial class Window : Java.Lang.Object
	{
		public abstract View CurrentFocus { get; }
		public virtual View DecorView => null;
		public virtual void ClearFlags(WindowManagerFlags flags) { }
		public virtual void AddFlags(WindowManagerFlags flags) { }
	}

	/// <summary>The window of an activity or a dialog: one content view, the focused view, a token.</summary>
	sealed partial class PhoneWindow : Window
	{
		public View Content { get; private set; }
		public View Focus;
		public readonly Android.OS.IBinder Token = new WindowToken();
		sealed class WindowToken : Java.Lang.Object, Android.OS.IBinder { }

		public override View CurrentFocus => Focus;
		/// <summary>
		/// Returns the content view itself; Android's decor view is a separate frame that holds the
		/// content.
		/// </summary>
		public override View DecorView => Content;

		public void SetContent(View view)
		{
			if (Content != null && Content.AttachedWindow == this) Content.DispatchDetached();
			Focus = null;
			Content = view;
			if (view == null) return;
			(view.Parent as ViewGroup)?.RemoveView(view);
			view.DispatchAttached(this);
		}

		public void Detach()
		{
			if (Content != null && Content.AttachedWindow == this) Content.DispatchDetached();
			Focus = null;
		}
	}

	public sealed partial class MotionEvent : Java.Lang.Object
	{
		public MotionEvent(MotionEventActions action, long downTime, long eventTime) { Action = action; DownTime = downTime; EventTime = eventTime; }
		public MotionEventActions Action { get; }
		public long DownTime { get; }
		public long EventTime { get; }
		public float RawX { get; private set; } = 1;
		public float RawY { get; private set; } = 1;
		public float GetX() { return RawX; }
		public void OffsetLocation(float deltaX, float deltaY) { RawX += deltaX; RawY += deltaY; }
	}

	public partial class View : Java.Lang.Object
	{
		ViewStates visibility;
		int scrollX, scrollY;
		EventHandler click;

		/// <summary>The view the host is tapping; touch dispatch goes down the path to it.</summary>
		public static View TouchTarget;

		public View(Context context) { Context = context; }
		public View(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { Context = Application.Context; }

		public Context Context { get; }
		public Resources Resources => Context?.Resources ?? new Resources();
		public IViewParent Parent { get; internal set; }
		public virtual int Id { get; set; }
		public virtual Java.Lang.Object Tag { get; set; }
		public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
		public virtual ViewStates Visibility { get => visibility; set => visibility = value; }
		public virtual bool Enabled { get; set; } = true;
		public virtual bool Clickable { get; set; }
		public virtual bool LongClickable { get; set; }
		public virtual bool Focusable { get; set; }
		public virtual bool FocusableInTouchMode { get; set; }
		public virtual bool Selected { get; set; }
		public virtual bool VerticalFadingEdgeEnabled { get; set; }
		public virtual bool VerticalScrollBarEnabled { get; set; }
		public virtual ScrollbarStyles ScrollBarStyle { get; set; }
		public virtual Drawable Background { get; set; }
		public virtual float Alpha { get; set; } = 1;
		public virtual Animation Animation { get; private set; }
		public virtual int Left => 0;
		public virtual int Top => 0;
		public virtual int Right => Left + Width;
		public virtual int Bottom => Top + Height;
		/// <summary>
		/// Android reports the laid-out width, zero before layout; here it is the layout width when
		/// positive, else the display width, so MatchParent (-1) or WrapContent (-2) both give 720.
		/// </summary>
		public virtual int Width => LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : Display.WidthPixels;
		/// <summary>
		/// Same rule as Width, with the display height of 1280.
		/// </summary>
		public virtual int Height => LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : Display.HeightPixels;
		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }
		public virtual int ScrollX { get => scrollX; set => ScrollTo(value, scrollY); }
		public virtual int ScrollY { get => scrollY; set => ScrollTo(scrollX, value); }
		public virtual Android.OS.IBinder WindowToken => AttachedWindow?.Token;
		public View RootView => Parent is View p ? p.RootView : this;
		public bool IsFocused => AttachedWindow != null && AttachedWindow.Focus == this;
		internal PhoneWindow AttachedWindow;

		/// <summary>True when the view reacts to a tap (a click listener, a check or a text field).</summary>
		public bool HasClickHandler => click != null || DefaultClick != null;
		internal Action DefaultClick;
		/// <summary>True when the view has its own touch handler.</summary>
		public bool HasTouchHandler => Touch != null;

		public event EventHandler Click { add { click += value; Clickable = true; } remove { click -= value; } }
		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<FocusChangeEventArgs> FocusChange;

		public virtual bool PerformClick()
		{
			if (click != null) click(this, EventArgs.Empty);
			else if (DefaultClick != null) DefaultClick();
			else return false;
			return true;
		}

		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			return HandleTouch(e) || OnTouchEvent(e);
		}

		internal bool HandleTouch(MotionEvent e)
		{
			if (Touch == null || !Enabled) return false;
			var args = new TouchEventArgs(true, e);
			Touch(this, args);
			return args.Handled;
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			bool clickable = Clickable || LongClickable || HasClickHandler;
			if (!Enabled) return clickable;
			if (!clickable) return false;
			// Clicks on any Up, even without an earlier Down, where Android clicks only when the
			// view was pressed.
			if (e.Action == MotionEventActions.Up) {
				if (FocusableInTouchMode) RequestFocus();
				PerformClick();
			}
			return true;
		}

		public virtual bool RequestFocus()
		{
			var w = AttachedWindow;
			// Unlike Android, Focusable is not checked, so any visible, enabled, attached view
			// takes focus.
			if (w == null || Visibility != ViewStates.Visible || !Enabled) return false;
			if (w.Focus == this) return true;
			var old = w.Focus;
			w.Focus = this;
			old?.OnFocusChanged(false);
			OnFocusChanged(true);
			return true;
		}

		public virtual bool RequestFocusFromTouch() { return RequestFocus(); }

		public virtual void ClearFocus()
		{
			var w = AttachedWindow;
			if (w == null || w.Focus != this) return;
			w.Focus = null;
			OnFocusChanged(false);
		}

		internal void OnFocusChanged(bool hasFocus) { FocusChange?.Invoke(this, new FocusChangeEventArgs(true, hasFocus)); }

		public bool Post(Action action) { return Looper.Enqueue(action, 0); }
		public bool PostDelayed(Action action, long delayMillis) { return Looper.Enqueue(action, delayMillis); }
		public bool RemoveCallbacks(Action action) { Looper.Remove(action); return true; }

		internal virtual void DispatchAttached(PhoneWindow window)
		{
			AttachedWindow = window;
			OnAttachedToWindow();
		}

		internal virtual void DispatchDetached()
		{
			if (AttachedWindow != null && AttachedWindow.Focus == this) AttachedWindow.Focus = null;
			OnDetachedFromWindow();
			AttachedWindow = null;
		}

		protected virtual void OnAttachedToWindow() { }
		protected virtual void OnDetachedFromWindow() { }
		protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }

		public virtual void ScrollTo(int x, int y)
		{
			int oldX = scrollX, oldY = scrollY;
			scrollX = x; scrollY = y;
			if (oldX != x || oldY != y) OnScrollChanged(x, y, oldX, oldY);
		}

		public virtual void StartAnimation(Animation animation)
		{
			Animation = animation;
			animation.Start(this);
		}

		public virtual void ClearAnimation() { Animation = null; }

		public virtual View FindViewById(int id) { return Id == id ? this : null; }
		public T FindViewById<T>(int id) where T : View { return FindViewById(id) as T; }

		/// <summary>
		/// Always zero, as views have no position.
		/// </summary>
		public virtual void GetLocationInWindow(int[] location) { location[0] = 0; location[1] = 0; }
		public virtual void GetLocationOnScreen(int[] location) { location[0] = 0; location[1] = 0; }
		public virtual void BringToFront() { (Parent as ViewGroup)?.MoveToFront(this); }
		public virtual void Invalidate() { }
		public virtual void PostInvalidate() { }
		public virtual void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }
		public virtual void SetBackgroundDrawable(Drawable d) { Background = d; }
		public virtual void SetBackgroundResource(int resid) { Background = new ResourceDrawable(resid); }
		/// <summary>
		/// Ignored, as nothing is measured.
		/// </summary>
		public virtual void SetMinimumHeight(int minHeight) { }
		public virtual void SetMinimumWidth(int minWidth) { }
		public virtual void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
		public void Layout(int l, int t, int r, int b) { OnLayout(true, l, t, r, b); }
		protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

		public partial class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}

		public partial class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool handled, bool hasFocus) { Handled = handled; HasFocus = hasFocus; }
			public bool Handled { get; set; }
			public bool HasFocus { get; }
		}
	}

	public abstract partial class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();

		protected ViewGroup(Context context) : base(context) { }
		protected ViewGroup(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

		public virtual int ChildCount => children.Count;
		public virtual View GetChildAt(int index) { return index >= 0 && index < children.Count ? children[index] : null; }
		public virtual int IndexOfChild(View child) { return children.IndexOf(child); }
		public virtual void SetClipToPadding(bool clipToPadding) { }
		/// <summary>
		/// Ignored: OnInterceptTouchEvent is still called, where Android stops calling it after a
		/// child disallows interception.
		/// </summary>
		public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }
		public virtual bool OnInterceptTouchEvent(MotionEvent ev) { return false; }

		/// <summary>Whether a child is on screen (a closed drawer, for instance, is not).</summary>
		public virtual bool IsChildShown(View child) { return true; }

		public virtual void AddView(View child) { AddView(child, -1); }
		public virtual void AddView(View child, int index) { AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams()); }
		public virtual void AddView(View child, int width, int height) { var p = GenerateDefaultLayoutParams(); p.Width = width; p.Height = height; AddView(child, -1, p); }
		public virtual void AddView(View child, LayoutParams @params) { AddView(child, -1, @params); }

		public virtual void AddView(View child, int index, LayoutParams @params)
		{
			if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call RemoveView() on the child's parent first.");
			child.LayoutParameters = @params == null || CheckLayoutParams(@params) ? @params : GenerateLayoutParams(@params);
			child.Parent = this;
			if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
			if (AttachedWindow != null) child.DispatchAttached(AttachedWindow);
		}

		protected virtual LayoutParams GenerateDefaultLayoutParams() { return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); }
		// each layout keeps its children's parameters in its own LayoutParams type, converting others on AddView
		protected virtual bool CheckLayoutParams(LayoutParams p) { return true; }
		protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) { return p; }

		public virtual void RemoveView(View view)
		{
			if (!children.Remove(view)) return;
			if (view.AttachedWindow != null) view.DispatchDetached();
			view.Parent = null;
		}

		public virtual void RemoveAllViews()
		{
			foreach (var child in children.ToArray()) RemoveView(child);
		}

		internal void ReorderChildren(IList<View> order)
		{
			var rest = children.Where(c => !order.Contains(c)).ToList();
			children.Clear();
			children.AddRange(order.Where(c => c.Parent == this));
			children.AddRange(rest);
		}

		internal void MoveToFront(View child)
		{
			if (children.Remove(child)) children.Add(child);
		}

		internal override void DispatchAttached(PhoneWindow window)
		{
			base.DispatchAttached(window);
			foreach (var child in children.ToArray())
				if (child.AttachedWindow == null && child.Parent == this) child.DispatchAttached(window);
		}

		internal override void DispatchDetached()
		{
			foreach (var child in children.ToArray())
				if (child.AttachedWindow != null) child.DispatchDetached();
			base.DispatchDetached();
		}

		/// <summary>
		/// Picks the child on the path to the static TouchTarget rather than by hit-testing the
		/// event's coordinates as Android does.
		/// </summary>
		public override bool DispatchTouchEvent(MotionEvent e)
		{
			if (!OnInterceptTouchEvent(e)) {
				for (int i = children.Count - 1; i >= 0; i--) {
					var child = children[i];
					if (child.Visibility != ViewStates.Visible || !IsChildShown(child)) continue;
					if (Contains(child, TouchTarget)) {
						if (child.DispatchTouchEvent(e)) return true;
						break;
					}
					// a child drawn over the target's branch takes the touch when its Touch handler keeps it
					if (ChildrenOverlap && child.HandleTouch(e)) return true;
				}
			}
			return base.DispatchTouchEvent(e);
		}

		/// <summary>Whether children are drawn over each other (a frame), so an upper one sees a touch first.</summary>
		protected virtual bool ChildrenOverlap => false;

		internal static bool Contains(View ancestor, View view)
		{
			for (var v = view; v != null; v = v.Parent as View)
				if (v == ancestor) return true;
			return false;
		}

		public override View FindViewById(int id)
		{
			if (Id == id) return this;
			foreach (var child in children) {
				var found = child.FindViewById(id);
				if (found != null) return found;
			}
			return null;
		}

		public partial class LayoutParams : Java.Lang.Object
		{
			public const int FillParent = -1, MatchParent = -1, WrapContent = -2;
			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }
			public int Width { get; set; }
			public int Height { get; set; }
		}

		public partial class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }
			public MarginLayoutParams(LayoutParams source) : base(source)
			{
				if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
			}
			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }
			public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
		}
	}
}

namespace Android.Views.Animations
{
	public enum ContentZorder { Normal = 0, Top = 1, Bottom = -1 }
	public enum Dimension { Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2 }

	public partial class Transformation : Java.Lang.Object
	{
		public float Alpha { get; set; } = 1;
	}

	/// <summary>Animations do not play: a started one ends on the next pass of the UI queue.</summary>
	public abstract partial class Animation : Java.Lang.Object
	{
		public virtual long Duration { get; set; }
		public virtual long StartOffset { get; set; }
		public virtual long StartTime { get; set; } = -1;
		public virtual bool HasEnded { get; private set; }
		public virtual ContentZorder ZAdjustment { get; set; }
		public event EventHandler<AnimationEndEventArgs> AnimationEnd;

		internal void Start(View view)
		{
			StartTime = AnimationUtils.CurrentAnimationTimeMillis();
			HasEnded = false;
			// Ends after one pass of the queue whatever the Duration, and no transformation is
			// ever applied to the view.
			Looper.Enqueue(() => {
				if (HasEnded) return;
				HasEnded = true;
				AnimationEnd?.Invoke(this, new AnimationEndEventArgs());
			}, 0);
		}

		public virtual void Cancel() { HasEnded = true; }

		public virtual bool GetTransformation(long currentTime, Transformation outTransformation)
		{
			if (StartTime < 0) StartTime = currentTime;
			float t = Duration <= 0 ? 1 : Math.Min(1, Math.Max(0, (currentTime - StartTime - StartOffset) / (float)Duration));
			ApplyTransformation(t, outTransformation);
			return t < 1;
		}

		protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }

		public partial class AnimationEndEventArgs : EventArgs { }
	}

	public partial class AlphaAnimation : Animation
	{
		readonly float from, to;
		public AlphaAnimation(float fromAlpha, float toAlpha) { from = fromAlpha; to = toAlpha; }
		protected override void ApplyTransformation(float time, Transformation t) { t.Alpha = from + (to - from) * time; }
	}

	public partial class TranslateAnimation : Animation
	{
		/// <summary>
		/// Both constructors ignore their arguments, so the animation moves nothing.
		/// </summary>
		public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
		public TranslateAnimation(Dimension fromXType, float fromXValue, Dimension toXType, float toXValue, Dimension fromYType, float fromYValue, Dimension toYType, float toYValue) { }
	}

	public partial class ScaleAnimation : Animation
	{
		/// <summary>
		/// Arguments ignored; nothing is scaled.
		/// </summary>
		public ScaleAnimation(float fromX, float toX, float fromY, float toY) { }
		public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
	}

	public partial class AnimationSet : Animation
	{
		readonly List<Animation> animations = new List<Animation>();
		/// <summary>
		/// shareInterpolator is ignored.
		/// </summary>
		public AnimationSet(bool shareInterpolator) { }
		public void AddAnimation(Animation a) { animations.Add(a); }
		protected override void ApplyTransformation(float time, Transformation t) { foreach (var a in animations) a.GetTransformation(StartTime + (long)(time * Duration), t); }
	}

	public static partial class AnimationUtils
	{
		public static long CurrentAnimationTimeMillis() { return Looper.Now; }
		/// <summary>
		/// Ignores the direction and returns a zero-distance translation of 300 ms, where Android
		/// loads a slide-in animation from its resources.
		/// </summary>
		public static Animation MakeInAnimation(Context c, bool fromLeft) { return new TranslateAnimation(0, 0, 0, 0) { Duration = 300 }; }
		public static Animation MakeOutAnimation(Context c, bool toRight) { return new TranslateAnimation(0, 0, 0, 0) { Duration = 300 }; }
	}
}

namespace Android.Views.InputMethods
{
	public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
	public enum ShowFlags { Implicit = 1, Forced = 2 }
	public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }

	/// <summary>Inert: there is no on-screen keyboard.</summary>
	public sealed partial class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) { return true; }
		public bool ShowSoftInput(View view, ShowFlags flags) { return true; }
		public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
	}
}
