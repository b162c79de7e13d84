/*
 * Shows a full-screen camera scanner with a text hint laid over it, and passes the decoded text to
 * the delegate that the creating screen supplies. The camera is shut down on every way out of the
 * screen: after a scan, on the left button and on the back key. After a scan, navigation is left
 * to the delegate. The two button paths pop this screen themselves.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltenex.Client.Android.Helpers;
using ZXing;
using ZXing.Mobile;

namespace Veltenex.Client.Android.Phone.Screens.Search
{
	public class BarcodeView : CustomScreenView
	{
		private ZXingSurfaceView _scaner;
		/// <summary>
		/// Receives the decoded text. This view does not pop itself after a scan, so the delegate
		/// must move on from this screen.
		/// </summary>
		private Action<string> _scanComplete;

		public BarcodeView(Action<string> scanComplete)
			: base(false)
		{
			// Параметры окна.
			_scanComplete = scanComplete;
			ActionBarVisible = false;

			// Параметры сканера.
			var customScan = new MobileBarcodeScanningOptions();
			// Adds CODE_128 to the formats the scanner is set up to decode.
			customScan.PossibleFormats.Add(BarcodeFormat.CODE_128);

			// Добавляем сканер.
			var content = new FrameLayout(Context);
			ContentView.AddView(content, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			_scaner = new ZXingSurfaceView(UiHelper.CurrentActivity, customScan, this.HandleScanComplete);
			content.AddView(_scaner, FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.MatchParent);
			
			// Добавляем подсказку для сканера.
			var hint = new TextView(Context);
			hint.SetBackgroundResource(Resource.Drawable.bg_add_complete_hint);
			hint.Text = "Наведите камеру на штрих-код ценника в магазине “ЭлектроДом”";
			hint.Typeface = FontsHelper.RobotoMedium;
			hint.SetTextColor(global::Android.Graphics.Color.White);
			hint.SetPaddingInDp(14);
			hint.SetTextSize(ComplexUnitType.Sp, 15f);
			hint.Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal;
			// The hint is added after the scanner and fills the same frame, so it is drawn on top
			// of the camera preview. Its gravity keeps the text at the bottom centre.
			content.AddView(hint, FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.MatchParent);
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
			VeltenexApplication.Logic.AnalyticsController.TrackSearchCodeScreen();
		}

		/// <summary>
		/// The camera is shut down before the delegate runs, so it is already stopped when the
		/// caller replaces this screen.
		/// </summary>
		private void HandleScanComplete(Result result)
		{
			// Останавливаем сканер.
			_scaner.ShutdownCamera();

			// Передаем код по делегату.
			_scanComplete(result.Text);
		}

		/// <summary>
		/// The left button and the back key both run the base handler, stop the camera and then pop
		/// this screen.
		/// </summary>
		protected override void OnLeftButtonClick()
		{
			base.OnLeftButtonClick();

			// Останавливаем сканер.
			_scaner.ShutdownCamera();

			// Возвращаемся на предыдущий экран.
			VeltenexApplication.NavigationController.PopView();
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();

			// Останавливаем сканер.
			_scaner.ShutdownCamera();

			// Возвращаемся на предыдущий экран.
			VeltenexApplication.NavigationController.PopView();
		}
	}
}
