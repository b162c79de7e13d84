// Stand-in for Mono.Android (the Android platform), not the real thing: graphics, drawables, text, util and
// webkit. Nothing is drawn: bitmaps keep their size, drawables keep what the code reads back, Html.FromHtml
// gives the plain text, WebView fetches http pages and follows redirects, telling its client of each URL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Java.Lang;

namespace Android
{
	public sealed partial class Resource
	{
		public sealed partial class Attribute
		{
			public const int StatePressed = 16842919;
		}
	}
}

namespace Android.Graphics
{
	public partial struct Color
	{
		public Color(int argb) { A = (byte)(argb >> 24); R = (byte)(argb >> 16); G = (byte)(argb >> 8); B = (byte)argb; }
		public Color(int r, int g, int b) : this(r, g, b, 255) { }
		public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
		public byte A { get; set; }
		public byte R { get; set; }
		public byte G { get; set; }
		public byte B { get; set; }
		public int ToArgb() { return (A << 24) | (R << 16) | (G << 8) | B; }
		public static Color Argb(int alpha, int red, int green, int blue) { return new Color(red, green, blue, alpha); }
		public static Color Black => new Color(0, 0, 0);
		public static Color White => new Color(255, 255, 255);
		public static Color Transparent => new Color(0, 0, 0, 0);
		public static implicit operator int(Color c) { return c.ToArgb(); }
	}

	public sealed partial class Bitmap : Java.Lang.Object
	{
		public int Width { get; private set; }
		public int Height { get; private set; }
		public bool IsRecycled { get; private set; }
		public static Bitmap CreateBitmap(int width, int height, Config config) { return new Bitmap { Width = width, Height = height }; }
		/// <summary>
		/// Does nothing here, unlike Android, where every pixel is filled with the given color.
		/// </summary>
		public void EraseColor(int color) { }
		/// <summary>
		/// Ignored here, unlike Android, which writes the pixel and throws when x or y lies outside
		/// the bitmap.
		/// </summary>
		public void SetPixel(int x, int y, Color color) { }
		public void Recycle() { IsRecycled = true; }

		public sealed partial class Config : Java.Lang.Object
		{
			public static readonly Config Argb8888 = new Config(), Rgb565 = new Config();
		}
	}

	public static partial class BitmapFactory
	{
		/// <summary>Reads the stream; the size comes from a PNG or GIF header when there is one, else 1x1.</summary>
		public static Bitmap DecodeStream(Stream stream)
		{
			if (stream == null) return null;
			var ms = new MemoryStream();
			stream.CopyTo(ms);
			var b = ms.ToArray();
			if (b.Length == 0) return null;
			int w = 1, h = 1;
			// Only the first two bytes pick the format, and any other non-empty data gives a 1x1
			// bitmap, unlike Android, which returns null for data it cannot decode.
			if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P') { w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19]; h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]; }
			else if (b.Length > 10 && b[0] == 'G' && b[1] == 'I') { w = b[6] | (b[7] << 8); h = b[8] | (b[9] << 8); }
			return Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb8888);
		}
	}

	public partial class Paint : Java.Lang.Object
	{
		public virtual Color Color { get; set; }
		public virtual void SetStyle(Style style) { }
		public virtual bool AntiAlias { get; set; }

		public sealed partial class Style : Java.Lang.Object
		{
			public static readonly Style Fill = new Style(), Stroke = new Style(), FillAndStroke = new Style();
		}
	}

	[Flags] public enum PaintFlags { AntiAlias = 1, UnderlineText = 8, StrikeThruText = 16, FakeBoldText = 32 }

	public partial class Point : Java.Lang.Object
	{
		public Point() { }
		public Point(int x, int y) { X = x; Y = y; }
		public int X { get; set; }
		public int Y { get; set; }
	}

	public partial class Shader : Java.Lang.Object
	{
		public sealed partial class TileMode : Java.Lang.Object
		{
			public static readonly TileMode Repeat = new TileMode(), Clamp = new TileMode(), Mirror = new TileMode();
		}
	}

	/// <summary>Needs no font file.</summary>
	public partial class Typeface : Java.Lang.Object
	{
		public string Name { get; private set; }
		public static readonly Typeface Default = new Typeface { Name = "default" };
		public static Typeface CreateFromAsset(AssetManager mgr, string path) { return new Typeface { Name = path }; }
	}
}

namespace Android.Graphics.Drawables
{
	public abstract partial class Drawable : Java.Lang.Object
	{
		public virtual int IntrinsicWidth => -1;
		public virtual int IntrinsicHeight => -1;
		/// <summary>
		/// Ignored here, unlike Android, where the bounds are stored and read back through Bounds.
		/// </summary>
		public virtual void SetBounds(int left, int top, int right, int bottom) { }
		public virtual int Alpha { get; set; } = 255;
	}

	/// <summary>A drawable resource by id; there is no file behind it.</summary>
	public sealed partial class ResourceDrawable : BitmapDrawable
	{
		public ResourceDrawable(int id) { Id = id; }
		public int Id { get; }
		public override int IntrinsicWidth => 48;
		public override int IntrinsicHeight => 48;
	}

	public partial class BitmapDrawable : Drawable
	{
		public BitmapDrawable() { }
		public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
		/// <summary>
		/// The resources are ignored, so the intrinsic size stays the raw bitmap size, unlike
		/// Android, which scales it by the bitmap and screen densities.
		/// </summary>
		public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; }
		public Shader.TileMode TileModeX { get; set; }
		public override int IntrinsicWidth => Bitmap?.Width ?? -1;
		public override int IntrinsicHeight => Bitmap?.Height ?? -1;
	}

	public partial class ColorDrawable : Drawable
	{
		public ColorDrawable() { }
		public ColorDrawable(Color color) { Color = color; }
		public Color Color { get; set; }
	}

	public partial class InsetDrawable : Drawable
	{
		/// <summary>
		/// The wrapped drawable and insets are dropped, so the intrinsic size stays -1, unlike
		/// Android, where it is the inner size plus the insets.
		/// </summary>
		public InsetDrawable(Drawable drawable, int insetLeft, int insetTop, int insetRight, int insetBottom) { }
		public InsetDrawable(Drawable drawable, int inset) { }
	}

	public partial class LayerDrawable : Drawable
	{
		public LayerDrawable(Drawable[] layers) { }
	}

	public partial class ShapeDrawable : Drawable
	{
		public ShapeDrawable() { }
		public ShapeDrawable(Shape s) { }
		public virtual Paint Paint { get; } = new Paint();
	}

	public partial class StateListDrawable : Drawable
	{
		public StateListDrawable() { }
		public virtual void AddState(int[] stateSet, Drawable drawable) { }
	}
}

namespace Android.Graphics.Drawables.Shapes
{
	public abstract partial class Shape : Java.Lang.Object { }
	public partial class RectShape : Shape { }
}

namespace Android.Util
{
	public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3 }
	public enum DisplayMetricsDensity { Low = 120, Medium = 160, High = 240, Xhigh = 320 }

	public partial class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>
		/// These values are fixed here rather than read from a device's screen.
		/// </summary>
		public float Density { get; set; } = 1.5f;
		public float ScaledDensity { get; set; } = 1.5f;
		public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.High;
		public int WidthPixels { get; set; } = Display.WidthPixels;
		public int HeightPixels { get; set; } = Display.HeightPixels;
	}

	public partial interface IAttributeSet : IJavaObject { }
}

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4,
		TextVariationEmailAddress = 0x20, TextVariationPassword = 0x80, TextVariationPersonName = 0x60, TextVariationPostalAddress = 0x70,
		TextFlagMultiLine = 0x20000, TextFlagCapSentences = 0x4000, NumberFlagDecimal = 0x2000
	}

	public enum SpanTypes { ExclusiveExclusive = 33, InclusiveExclusive = 17, InclusiveInclusive = 18 }

	/// <summary>A plain string as an ICharSequence.</summary>
	public partial class CharSequence : Java.Lang.Object, ISpanned
	{
		readonly string text;
		public CharSequence(string text) { this.text = text ?? ""; }
		public override string ToString() { return text; }
		public int Length() { return text.Length; }
	}

	public partial interface ISpanned : ICharSequence { }
	public partial interface IEditable : ICharSequence { }
	public partial interface IInputFilter : IJavaObject { }

	public partial class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
	{
		public InputFilterLengthFilter(int max) { Max = max; }
		public int Max { get; }
	}

	public static partial class Html
	{
		/// <summary>The text without its tags, entities decoded, line breaks kept.</summary>
		public static ISpanned FromHtml(string source)
		{
			// The result carries no spans, unlike Android's Spanned, which keeps bold, links and
			// similar styling. Here only br and closing p tags become line breaks.
			var text = Regex.Replace(source ?? "", @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "<[^>]+>", "");
			return new CharSequence(WebUtility.HtmlDecode(text));
		}
	}

	public partial class SpannableStringBuilder : Java.Lang.Object, ISpanned, IEditable
	{
		readonly System.Text.StringBuilder builder = new System.Text.StringBuilder();
		public SpannableStringBuilder() { }
		public SpannableStringBuilder(string text) { builder.Append(text); }
		public SpannableStringBuilder Append(string text) { builder.Append(text); return this; }
		public SpannableStringBuilder Append(ICharSequence text) { builder.Append(text?.ToString()); return this; }
		public int Length() { return builder.Length; }
		/// <summary>
		/// The span is dropped, unlike Android, which attaches it to the text range.
		/// </summary>
		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { }
		public override string ToString() { return builder.ToString(); }
	}

	public static partial class TextUtils
	{
		public static bool IsEmpty(string str) { return string.IsNullOrEmpty(str); }

		public sealed partial class TruncateAt : Java.Lang.Object
		{
			public static readonly TruncateAt End = new TruncateAt(), Start = new TruncateAt(), Middle = new TruncateAt(), Marquee = new TruncateAt();
		}
	}

	public partial class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(ICharSequence text, int start, int before, int after) { Text = text?.ToString() ?? ""; Start = start; BeforeCount = before; AfterCount = after; }
		public IEnumerable<char> Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}
}

namespace Android.Text.Method
{
	public partial interface ITransformationMethod : IJavaObject { }
	public partial interface IMovementMethod : IJavaObject { }

	public partial class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
	{
		public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
	}

	public partial class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod { }
	public partial class LinkMovementMethod : Java.Lang.Object, IMovementMethod { public static LinkMovementMethod Instance { get; } = new LinkMovementMethod(); }
}

namespace Android.Text.Style
{
	public enum SpanAlign { Bottom = 0, Baseline = 1 }
	public abstract partial class CharacterStyle : Java.Lang.Object { }
	public partial class ImageSpan : CharacterStyle { public ImageSpan(Drawable d, SpanAlign verticalAlignment) { } }
	public partial class StrikethroughSpan : CharacterStyle { public StrikethroughSpan() { } }
}

namespace Android.Text.Util
{
	[Flags] public enum MatchOptions { WebUrls = 1, EmailAddresses = 2, PhoneNumbers = 4, All = 15 }
}

namespace Android.Views
{
	public partial class KeyEvent : Java.Lang.Object { }
}

namespace Android.Webkit
{
	public partial class CookieManager : Java.Lang.Object
	{
		public static CookieManager Instance { get; } = new CookieManager();
		/// <summary>
		/// Does nothing here, unlike Android, where it deletes every stored cookie.
		/// </summary>
		public virtual void RemoveAllCookie() { }
	}

	public sealed partial class CookieSyncManager : Java.Lang.Object
	{
		public static CookieSyncManager CreateInstance(Context context) { return new CookieSyncManager(); }
		public void Sync() { }
	}

	public partial class WebSettings : Java.Lang.Object
	{
		public virtual bool JavaScriptEnabled { get; set; }
		public virtual bool JavaScriptCanOpenWindowsAutomatically { get; set; }
		public virtual void SetSupportMultipleWindows(bool support) { }
	}

	public partial class WebViewClient : Java.Lang.Object
	{
		public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
		public virtual void OnPageFinished(WebView view, string url) { }
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
	}

	/// <summary>Shows no page: keeps the URL or HTML; an http page is fetched, and its client hears it start and finish.</summary>
	public partial class WebView : ViewGroup
	{
		WebViewClient client = new WebViewClient();
		public WebView(Context context) : base(context) { }
		public virtual WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }
		public string Data { get; private set; }
		public virtual void SetWebViewClient(WebViewClient client) { this.client = client ?? new WebViewClient(); }

		static readonly System.Net.Http.HttpClient Http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false });

		public virtual void LoadUrl(string url)
		{
			Url = url;
			Android.OS.Looper.Enqueue(() => Load(url, false), 0);
		}

		/// <summary>Fetches an http(s) page as a browser would and follows its redirects; the client hears of each URL on the way.</summary>
		void Load(string url, bool redirected)
		{
			if (redirected && client.ShouldOverrideUrlLoading(this, url)) return;
			Url = url;
			client.OnPageStarted(this, url, null);
			if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !uri.Scheme.StartsWith("http")) { client.OnPageFinished(this, url); return; }
			Http.GetAsync(uri).ContinueWith(t => {
				// A failed request leads only to OnPageFinished, unlike Android, which also
				// reports the error to the client.
				var location = t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion ? t.Result.Headers.Location : null;
				Android.OS.Looper.Enqueue(() => {
					if (Url != url) return;
					if (location != null) Load(new Uri(uri, location).AbsoluteUri, true);
					else client.OnPageFinished(this, url);
				}, 0);
			});
		}

		public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			// No client callbacks fire here, unlike Android, which tells the client when the page
			// starts and finishes loading.
			Url = baseUrl; Data = data;
		}
	}
}
