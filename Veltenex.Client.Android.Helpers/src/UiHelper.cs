/*
 * Collects Android UI helpers: reading display metrics and converting between dp and pixels,
 * LinearLayout extension methods that take sizes and margins in dp, posting work to the main
 * thread, showing and hiding the soft keyboard, and a background drawable with a bottom line.
 * CurrentActivity must be set before the first density or screen-size read, because display data
 * is taken from its window manager and cached from then on. HideKeyboard also reads
 * CurrentActivity. Every dp helper goes through Density, so the first conversion also fills that
 * cache.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Veltenex.Client.Android.Helpers
{
	public static class UiHelper
	{
		/// <summary>
		/// -1 is the gravity a new LinearLayout.LayoutParams starts with, so callers that leave out
		/// gravity keep the layout's own placement.
		/// </summary>
		private const GravityFlags UnspecifiedGravity = (GravityFlags)(-1);
		public const GravityFlags CenterLeftRight = GravityFlags.CenterHorizontal;

		/// <summary>
		/// The handler is bound to the main looper, so actions posted here run on the UI thread
		/// whichever thread posts them.
		/// </summary>
		private static Handler _uiHandler = new Handler(Looper.MainLooper);

		private static DisplayMetrics _displayMetrics;
		private static Display _display;

		public static Activity CurrentActivity { get; set; }

		public static int DensityDpi
		{
			get
			{
				UpdateDisplayInfo();
				return (int) _displayMetrics.DensityDpi;
			}
		}

		public static float Density
		{
			get
			{
				UpdateDisplayInfo();
				return _displayMetrics.Density;
			}
		}

		public static float ScaledDensity
		{
			get
			{
				UpdateDisplayInfo();
				return _displayMetrics.ScaledDensity;
			}
		}

		public static Point AppScreenSize
		{
			get
			{
				UpdateDisplayInfo();
				var size = new Point();
				// GetSize is available from API 13 (HoneycombMr2). Older devices fall back to the
				// Width and Height properties.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.HoneycombMr2)
				{
					_display.GetSize(size);
				}
				else
				{
					size.X = _display.Width;
					size.Y = _display.Height;
				}
				return size;
			}
		}

		/// <summary>
		/// Metrics are read only once, on first use. Later reads reuse the cached display and
		/// metrics, so any change to the display after that is not picked up.
		/// </summary>
		private static void UpdateDisplayInfo()
		{
			if (_displayMetrics == null)
			{
				_displayMetrics = new DisplayMetrics();
				_display = CurrentActivity.WindowManager.DefaultDisplay;
				_display.GetMetrics(_displayMetrics);
			}
		}

		/// <summary>
		/// The result is truncated toward zero: at density 1.5, 3 dp gives 4.5 and the method
		/// returns 4.
		/// </summary>
		public static int DpToPixels(this int dp)
		{
			return (int) DpToPixels((float) dp);
		}

		public static float DpToPixels(float dp)
		{
			return dp*Density;
		}

		public static int PixelsToDp(int px)
		{
			return (int) PixelsToDp((float) px);
		}

		public static float PixelsToDp(float px)
		{
			return px/Density;
		}

		public static void SetPaddingInDp(this View view, int padding)
		{
			SetPaddingInDp(view, padding, padding);
		}

		public static void SetPaddingInDp(this View view, int leftRight, int topBottom)
		{
			SetPaddingInDp(view, leftRight, topBottom, leftRight, topBottom);
		}

		public static void SetPaddingInDp(this View view, int left, int top, int right, int bottom)
		{
			view.SetPadding(DpToPixels(left), DpToPixels(top), DpToPixels(right), DpToPixels(bottom));
		}

		public static LinearLayout.LayoutParams LayoutWithMarginInDp(int width, int height, int margin)
		{
			return LayoutWithMarginInDp(width, height, margin, margin);
		}

		public static LinearLayout.LayoutParams LayoutWithMarginInDp(int width, int height, int marginHorizontal, int marginVertical)
		{
			return LayoutWithMarginInDp(width, height, marginHorizontal, marginVertical, marginHorizontal, marginVertical);
		}

		public static LinearLayout.LayoutParams LayoutWithMarginInDp(int width, int height,
			int marginLeft, int marginTop, int marginRight, int marginBottom)
		{
			// Only positive sizes are converted, so 0 and the negative constants MatchParent (-1)
			// and WrapContent (-2) reach LayoutParams unchanged. Margins are always converted.
			if (width > 0)
			{
				width = DpToPixels(width);
			}
			if (height > 0)
			{
				height = DpToPixels(height);
			}
			var lp = new LinearLayout.LayoutParams(width, height);
			lp.LeftMargin = DpToPixels(marginLeft);
			lp.TopMargin = DpToPixels(marginTop);
			lp.RightMargin = DpToPixels(marginRight);
			lp.BottomMargin = DpToPixels(marginBottom);
			return lp;
		}

		public static void AddViewWithMarginsInDp(this LinearLayout layout, View child, int width, int height,
			int margin, GravityFlags gravity = UnspecifiedGravity)
		{
			var lp = LayoutWithMarginInDp(width, height, margin);
			lp.Gravity = gravity;
			layout.AddView(child, lp);
		}

		public static void AddViewWithMarginsInDp(this LinearLayout layout, View child, int width, int height,
			int marginHorizontal, int marginVertical, GravityFlags gravity = UnspecifiedGravity)
		{
			var lp = LayoutWithMarginInDp(width, height, marginHorizontal, marginVertical);
			lp.Gravity = gravity;
			layout.AddView(child, lp);
		}

		public static void AddViewWithMarginsInDp(this LinearLayout layout, View child, int width, int height,
			int marginLeft, int marginTop, int marginRight, int marginBottom, GravityFlags gravity = UnspecifiedGravity)
		{
			var lp = LayoutWithMarginInDp(width, height, marginLeft, marginTop, marginRight, marginBottom);
			lp.Gravity = gravity;
			layout.AddView(child, lp);
		}

		public static void AddViewWithMarginsAndWeightInDp(this LinearLayout layout, View child, int width, int height,
			int margin, float weight, GravityFlags gravity = UnspecifiedGravity)
		{
			var lp = LayoutWithMarginInDp(width, height, margin);
			lp.Weight = weight;
			lp.Gravity = gravity;
			layout.AddView(child, lp);
		}

		public static void AddViewWithMarginsAndWeightInDp(this LinearLayout layout, View child, int width, int height,
			int marginHorizontal, int marginVertical, float weight, GravityFlags gravity = UnspecifiedGravity)
		{
			var lp = LayoutWithMarginInDp(width, height, marginHorizontal, marginVertical);
			lp.Weight = weight;
			lp.Gravity = gravity;
			layout.AddView(child, lp);
		}

		public static void AddViewWithMarginsAndWeightInDp(this LinearLayout layout, View child, int width, int height,
			int marginLeft, int marginTop, int marginRight, int marginBottom, float weight, GravityFlags gravity = UnspecifiedGravity)
		{
			var lp = LayoutWithMarginInDp(width, height, marginLeft, marginTop, marginRight, marginBottom);
			lp.Weight = weight;
			lp.Gravity = gravity;
			layout.AddView(child, lp);
		}

		public static void AddViewInDp(this LinearLayout layout, View child, int width, int height, GravityFlags gravity = UnspecifiedGravity)
		{
			if (width > 0)
			{
				width = DpToPixels(width);
			}
			if (height > 0)
			{
				height = DpToPixels(height);
			}
			var lp = new LinearLayout.LayoutParams(width, height);
			lp.Gravity = gravity;
			layout.AddView(child, lp);
		}

		public static void AddViewInDpWithWeight(this LinearLayout layout, View child, int width, int height, float weight = 1)
		{
			if (width > 0)
			{
				width = DpToPixels(width);
			}
			if (height > 0)
			{
				height = DpToPixels(height);
			}
			var lp = new LinearLayout.LayoutParams(width, height, weight);
			layout.AddView(child, lp);
		}

		public static Color RgbColor(int color)
		{
			// Adds a fully opaque alpha byte to a 0xRRGGBB value, so 0x336699 becomes 0xFF336699.
			// The cast to int keeps the bit pattern that Color expects.
			return new Color((int)(color + 0xFF000000));
		}

		public static void RunOnUiThread(Action action)
		{
			_uiHandler.Post(action);
		}

		public static void RunOnUiThreadDelayed(Action action, long delayMillis)
		{
			_uiHandler.PostDelayed(action, delayMillis);
		}

		public static void HideKeyboard()
		{
			// Hiding the keyboard needs the window token of the focused view, and that view's
			// focus is cleared afterwards. With no focused view, nothing happens.
			if (CurrentActivity.Window.CurrentFocus != null)
			{
				var mgr = (InputMethodManager) Application.Context.GetSystemService(Context.InputMethodService);
				mgr.HideSoftInputFromWindow(CurrentActivity.Window.CurrentFocus.WindowToken, HideSoftInputFlags.None);
				CurrentActivity.Window.CurrentFocus.ClearFocus();
			}
		}

		public static void ShowKeyboard(View editableView = null)
		{
			var mgr = (InputMethodManager)Application.Context.GetSystemService(Context.InputMethodService);
			if (editableView == null)
			{
				mgr.ToggleSoftInput(ShowFlags.Implicit, HideSoftInputFlags.None);
			}
			else
			{
				// The view is made focusable and given focus first because the input method shows
				// the keyboard for a focused view. With no view passed, ToggleSoftInput flips the
				// current keyboard state instead.
				editableView.FocusableInTouchMode = true;
				editableView.RequestFocusFromTouch();
				mgr.ShowSoftInput(editableView, ShowFlags.Implicit);
			}
		}

		public static Drawable CreateRectDrawable(int inset = UiDefaults.Padding, int stroke = 1)
		{
			// The default colours are a white fill with a light grey (200, 200, 200) bottom line.
			return CreateRectDrawable(Color.White, new Color(200, 200, 200), inset, inset, inset, inset, stroke);
		}

		public static Drawable CreateRectDrawable(int insetLeft, int insetTop, int insetRight, int insetBottom, int stroke = 1)
		{
			return CreateRectDrawable(Color.White, new Color(200, 200, 200), insetLeft, insetTop, insetRight, insetBottom, stroke);
		}

		public static Drawable CreateRectDrawable(Color fillColor, Color strokeColor,
			int insetLeft = UiDefaults.Padding, int insetTop = UiDefaults.Padding, 
			int insetRight = UiDefaults.Padding, int insetBottom = UiDefaults.Padding, int stroke = 1)
		{
			var strokeDrawable = new ShapeDrawable(new RectShape());
			strokeDrawable.Paint.SetStyle(Paint.Style.Fill);
			strokeDrawable.Paint.Color = strokeColor;
			var backDrawable = new ShapeDrawable(new RectShape());
			backDrawable.Paint.SetStyle(Paint.Style.Fill);
			backDrawable.Paint.Color = fillColor;
			// Two layers are stacked. The stroke-coloured rectangle fills the whole area, and the
			// fill rectangle covers it except for a bottom strip of stroke dp. Only a bottom line
			// in the stroke colour shows: at density 2, the default stroke of 1 gives a 2-pixel
			// line.
			var inset = new LayerDrawable(new Drawable[]
			{
				strokeDrawable,
				new InsetDrawable(backDrawable, 0, 0, 0, DpToPixels(stroke))
			});
			// The outer inset, also given in dp, shrinks the whole shape inside the view's bounds.
			return new InsetDrawable(inset,
				DpToPixels(insetLeft), DpToPixels(insetTop), DpToPixels(insetRight), DpToPixels(insetBottom));
		}
	}
}
