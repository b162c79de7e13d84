// Stand-in for ZXing.Net.Mobile (the camera barcode scanner component for Xamarin.Android), not the real thing:
// there is no camera here. A ZXingSurfaceView waits for a scan until its camera is shut down; the host answers the
// open scanner with a code through ZXingSurfaceView.DeliverScan. The component's Android flavour of ZXing.Net also
// gave a non-generic BarcodeWriter that draws into an Android Bitmap: here it hands the encoding on to the real
// ZXing.Net package and renders its bit matrix into the stand-in Bitmap.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.Mobile
{
	public class MobileBarcodeScanningOptions
	{
		public MobileBarcodeScanningOptions()
		{
			PossibleFormats = new List<BarcodeFormat>();
		}

		public List<BarcodeFormat> PossibleFormats { get; set; }
	}

	public class ZXingSurfaceView : View
	{
		private static readonly List<ZXingSurfaceView> OpenScanners = new List<ZXingSurfaceView>();

		private readonly MobileBarcodeScanningOptions _options;
		private readonly Action<Result> _callback;

		public ZXingSurfaceView(Activity activity, MobileBarcodeScanningOptions options, Action<Result> callback) : base(activity)
		{
			_options = options;
			_callback = callback;
			lock (OpenScanners)
			{
				OpenScanners.Add(this);
			}
		}

		public void ShutdownCamera()
		{
			lock (OpenScanners)
			{
				OpenScanners.Remove(this);
			}
		}

		/// <summary>
		/// The host's hook: the most recently opened scanner whose camera is still on reads the given code
		/// (in the first format its options allow) and answers its callback. Returns false if no scanner is open.
		/// </summary>
		public static bool DeliverScan(string code)
		{
			ZXingSurfaceView scanner;
			lock (OpenScanners)
			{
				scanner = OpenScanners.Count == 0 ? null : OpenScanners[OpenScanners.Count - 1];
			}
			if (scanner == null)
			{
				return false;
			}
			var formats = scanner._options.PossibleFormats;
			scanner._callback(new Result(code, null, null, formats.Count > 0 ? formats[0] : BarcodeFormat.CODE_128));
			return true;
		}
	}

	public partial class Resource
	{
		public partial class Id
		{
			public static int contentFrame;
		}

		public partial class Layout
		{
			public static int zxingscanneractivitylayout;
			public static int zxingscannerfragmentlayout;
		}
	}
}

namespace ZXing
{
	public class BarcodeWriter : BarcodeWriter<Bitmap>
	{
		public BarcodeWriter()
		{
			Renderer = new BitmapRenderer();
		}

		private class BitmapRenderer : IBarcodeRenderer<Bitmap>
		{
			public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content)
			{
				return Render(matrix, format, content, null);
			}

			public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
			{
				var bitmap = Bitmap.CreateBitmap(matrix.Width, matrix.Height, Bitmap.Config.Argb8888);
				for (int y = 0; y < matrix.Height; y++)
				{
					for (int x = 0; x < matrix.Width; x++)
					{
						bitmap.SetPixel(x, y, matrix[x, y] ? Color.Black : Color.White);
					}
				}
				return bitmap;
			}
		}
	}
}
